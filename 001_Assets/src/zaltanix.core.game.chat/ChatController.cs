using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using Newtonsoft.Json;
using zaltanix.core.game.chat.events;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace zaltanix.core.game.chat
{
    public class ChatController : MonoBehaviour, IChatClientListener
    {
        private const string NoClan = "none";

        [Inject] private ChatSettings _settings;
        [Inject] private IMessageBus _messageBus;
        [Inject] private UserController _userController;
        [Inject] private ChatMessageFactory _messageFactory;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private IWarehouse<Character> _characterWarehouse;

        public string chatRegion;

        private readonly Dictionary<string, List<ChatMessagePair>> _channelMessages = new Dictionary<string, List<ChatMessagePair>>();
        private readonly HashSet<string> _subscribed = new HashSet<string>();
        private ChatClient _client;
        private bool _connected;

        public List<ChatMessagePair> GetChannelMessages(string channel)
        {
            List<ChatMessagePair> messages;
            return channel != null && _channelMessages.TryGetValue(channel, out messages) ? new List<ChatMessagePair>(messages) : new List<ChatMessagePair>();
        }

        public void PublishMessage(string text, string channel)
        {
            if (!_connected || string.IsNullOrEmpty(text) || string.IsNullOrEmpty(channel))
            {
                return;
            }
            if (text.Length > _settings.MaxMessageLength)
            {
                text = text.Substring(0, _settings.MaxMessageLength);
            }
            IChatMessage message = _messageFactory.Create();
            message.SenderId = _userController.GetNick();
            message.MessageText = text;
            message.Elo = _userController.GetElo();
            Character leader = _characterWarehouse.Find("MAIN_PLAYER-" + _userController.GetIdUser());
            message.Level = leader == null ? 0 : leader.Level;
            message.ClanId = HasClan() ? _userController.View.Model.clanName : string.Empty;
            message.TimeStamp = _serverTime.GetServerTimestamp();
            _client.PublishMessage(channel, JsonConvert.SerializeObject(message));
        }

        public void Disconnect()
        {
            if (_client != null)
            {
                _client.Disconnect();
            }
        }

        private void Update()
        {
            if (_client == null)
            {
                string nick = _userController.GetNick();
                if (string.IsNullOrEmpty(chatRegion) || string.IsNullOrEmpty(nick))
                {
                    return;
                }
                _client = new ChatClient(this);
                _client.Connect(_settings.AppId, _settings.AppVersion, new AuthenticationValues(nick));
            }
            _client.Service();
            if (_connected)
            {
                SyncChannels();
            }
        }

        private void OnDestroy()
        {
            Disconnect();
        }

        private bool HasClan()
        {
            string clanId = _userController.View.Model.clanId;
            return !string.IsNullOrEmpty(clanId) && clanId != NoClan;
        }

        private void SyncChannels()
        {
            HashSet<string> wanted = new HashSet<string> {chatRegion};
            if (HasClan())
            {
                wanted.Add(_settings.ClanChannelSuffix + _userController.View.Model.clanId);
            }
            string[] leaving = _subscribed.Where(c => !wanted.Contains(c)).ToArray();
            if (leaving.Length > 0)
            {
                _client.Unsubscribe(leaving);
                _subscribed.ExceptWith(leaving);
            }
            string[] joining = wanted.Where(c => !_subscribed.Contains(c)).ToArray();
            if (joining.Length > 0)
            {
                _client.Subscribe(joining, _settings.HistoryLength);
                _subscribed.UnionWith(joining);
            }
        }

        public void OnConnected()
        {
            _connected = true;
            _messageBus.Notify(new ChatConnectEvent());
        }

        public void OnDisconnected()
        {
            _connected = false;
            _client = null;
            _subscribed.Clear();
            _channelMessages.Clear();
            _messageBus.Notify(new ChatDisconnectEvent());
        }

        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            List<ChatMessagePair> history;
            if (!_channelMessages.TryGetValue(channelName, out history))
            {
                history = new List<ChatMessagePair>();
                _channelMessages[channelName] = history;
            }
            List<string> received = new List<string>();
            List<IChatMessage> receivedMessages = new List<IChatMessage>();
            for (int i = 0; i < messages.Length; i++)
            {
                IChatMessage message = _messageFactory.Create();
                try
                {
                    JsonConvert.PopulateObject(messages[i] as string ?? JsonConvert.SerializeObject(messages[i]), message);
                }
                catch (JsonException e)
                {
                    Debug.LogWarning("#CHAT# Unreadable message from " + senders[i] + ": " + e.Message);
                    continue;
                }
                message.SenderId = senders[i];
                history.Add(new ChatMessagePair(message.SenderId, message));
                received.Add(message.SenderId);
                receivedMessages.Add(message);
            }
            if (history.Count > _settings.HistoryLength)
            {
                history.RemoveRange(0, history.Count - _settings.HistoryLength);
            }
            if (receivedMessages.Count > 0)
            {
                _messageBus.Notify(new ChatMessageReceivedEvent {Senders = received.ToArray(), Messages = receivedMessages.ToArray()});
            }
        }

        public void OnPrivateMessage(string sender, object message, string channelName)
        {
        }

        public void OnSubscribed(string[] channels, bool[] results)
        {
        }

        public void OnUnsubscribed(string[] channels)
        {
            foreach (string channel in channels)
            {
                _channelMessages.Remove(channel);
            }
        }
    }
}
