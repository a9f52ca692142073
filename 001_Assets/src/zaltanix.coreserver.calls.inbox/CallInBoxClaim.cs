using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    public class CallInBoxClaim : CallBase
    {
        public class Factory : CallCreator<CallInBoxClaim>
        {
            public CallBase CreateCall()
            {
                return Create();
            }
        }

        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public List<GachaPrizesModel> prizes = new List<GachaPrizesModel>();

        private string _messageId;

        [JsonIgnore]
        public string MessageId
        {
            get { return _messageId; }
            set
            {
                _messageId = value;
                AddParameter("messageId", value);
            }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/InBox/Claim";
        }

        protected override void OnTerminatedOk()
        {
            dynamicData.GetInbox().messages.Remove(_messageId);
        }
    }
}
