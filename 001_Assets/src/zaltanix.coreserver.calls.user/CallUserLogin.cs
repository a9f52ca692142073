using Newtonsoft.Json;

namespace zaltanix.coreserver.calls.user
{
    public class CallUserLogin : CallUserSession
    {
        public CallUserLogin()
        {
            command = "/User/Login";
        }

        [JsonIgnore]
        public string idUser
        {
            set { AddParameter("id_user", value); }
        }
    }
}
