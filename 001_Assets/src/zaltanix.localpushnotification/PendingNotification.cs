namespace zaltanix.localpushnotification
{
    public class PendingNotification
    {
        public PendingNotification(string title, string message, string ticker, string id, double fireDelay, int repeatInterval, bool silent)
        {
            Title = title;
            Message = message;
            Ticker = ticker;
            Id = id;
            FireDelay = fireDelay;
            RepeatInterval = repeatInterval;
            Silent = silent;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Ticker { get; private set; }
        public string Id { get; private set; }
        public double FireDelay { get; private set; }
        public int RepeatInterval { get; private set; }
        public bool Silent { get; private set; }
    }
}
