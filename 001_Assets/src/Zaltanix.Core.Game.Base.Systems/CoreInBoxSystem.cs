using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inbox;
using Zenject;

namespace Zaltanix.Core.Game.Base.Systems
{
    public class CoreInBoxSystem
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private CallFactory _callFactory;
        [Inject] private CallInBoxClaim.Factory _callInBoxClaimFactory;
        [Inject] private IMessageBus _messageBus;

        private Dictionary<string, Message> Messages
        {
            get { return _gameDynamicModel.GetInbox().messages; }
        }

        public int GetMessageCount()
        {
            return Messages.Count;
        }

        public List<string> GetMessagesIds()
        {
            return new List<string>(Messages.Keys);
        }

        public List<string> GetSortedMessagesIds()
        {
            List<string> ids = GetMessagesIds();
            ids.Sort((a, b) => Messages[a].expiration.CompareTo(Messages[b].expiration));
            return ids;
        }

        public Message GetMessage(string id)
        {
            Message message;
            return Messages.TryGetValue(id, out message) ? message : null;
        }

        public void Refresh(Action<CallInBoxRefresh> onOk, Action<CallInBoxRefresh> onFail)
        {
            CallInBoxRefresh call = _callFactory.Create<CallInBoxRefresh>();
            call.Call(reply =>
            {
                _messageBus.Notify(new Event());
                onOk?.Invoke(call);
            }, reply => onFail?.Invoke(call));
        }

        public void Claim(string messageId, Action<CallInBoxClaim> onOk, Action<CallInBoxClaim> onFail)
        {
            CallInBoxClaim call = _callInBoxClaimFactory.Create();
            call.MessageId = messageId;
            call.Call(reply =>
            {
                _messageBus.Notify(new Event());
                onOk?.Invoke(call);
            }, reply => onFail?.Invoke(call));
        }
    }
}
