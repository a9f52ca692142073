namespace Zaltanix.Core.Analytics
{
    public class ErrorEvent : IEvent
    {
        public enum ESeverity
        {
            DEBUG,
            WARNING,
            Error,
            HIGH,
            Fatal,
            ERROR = Error
        }

        public string Name { get; }
        public ESeverity Severity { get; }
        public string Message { get; }

        public ErrorEvent(string name, ESeverity severity, string message)
        {
            Name = name;
            Severity = severity;
            Message = message;
        }
    }
}
