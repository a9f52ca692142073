using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    public class LoginErrorEvent : IMessageBusEvent
    {
        public int errorCode;
        public string result;

        public LoginErrorEvent(int errorCode, string result)
        {
            this.errorCode = errorCode;
            this.result = result;
        }
    }
}
