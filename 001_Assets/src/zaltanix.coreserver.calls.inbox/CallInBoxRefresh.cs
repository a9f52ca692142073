using System.Collections.Generic;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    public class CallInBoxRefresh : CallBase
    {
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public InBoxModel inbox = new InBoxModel();

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/InBox/Refresh";
        }

        protected override void OnTerminatedOk()
        {
            Dictionary<string, Message> messages = dynamicData.GetInbox().messages;
            messages.Clear();
            foreach (KeyValuePair<string, Message> message in inbox.messages)
            {
                messages[message.Key] = message.Value;
            }
        }
    }
}
