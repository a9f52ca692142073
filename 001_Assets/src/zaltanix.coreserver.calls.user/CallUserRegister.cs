namespace zaltanix.coreserver.calls.user
{
    public class CallUserRegister : CallUserSession
    {
        public CallUserRegister()
        {
            command = "/User/Register";
        }
    }
}
