// Stand-in for Photon Chat's client (the Photon cloud is not reachable here): clients of one process meet in ChatCloud, and Service() hands each one its events as Photon does.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public interface IChatClientListener
    {
        void OnConnected();

        void OnDisconnected();

        void OnGetMessages(string channelName, string[] senders, object[] messages);

        void OnPrivateMessage(string sender, object message, string channelName);

        void OnSubscribed(string[] channels, bool[] results);

        void OnUnsubscribed(string[] channels);
    }

    public class AuthenticationValues
    {
        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }

    public class ChatClient
    {
        private readonly IChatClientListener _listener;
        private readonly Queue<Action> _events = new Queue<Action>();

        public ChatClient(IChatClientListener listener)
        {
            _listener = listener;
        }

        public string AppId { get; private set; }

        public string UserId { get; private set; }

        public bool CanChat { get; internal set; }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (CanChat || authValues == null || string.IsNullOrEmpty(authValues.UserId))
            {
                return false;
            }
            AppId = appId + "/" + appVersion;
            UserId = authValues.UserId;
            ChatCloud.Connect(this);
            return true;
        }

        public void Disconnect()
        {
            ChatCloud.Disconnect(this);
        }

        public void Service()
        {
            while (_events.Count > 0)
            {
                _events.Dequeue()();
            }
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            return CanChat && ChatCloud.Subscribe(this, channels, messagesFromHistory);
        }

        public bool Unsubscribe(string[] channels)
        {
            return CanChat && ChatCloud.Unsubscribe(this, channels);
        }

        public bool PublishMessage(string channelName, object message)
        {
            return CanChat && ChatCloud.Publish(this, channelName, message);
        }

        public bool SendPrivateMessage(string target, object message)
        {
            return CanChat && ChatCloud.SendPrivate(this, target, message);
        }

        internal void Enqueue(Action<IChatClientListener> callback)
        {
            _events.Enqueue(() => callback(_listener));
        }
    }

    internal static class ChatCloud
    {
        private const int HistoryLimit = 100;

        private class Channel
        {
            public readonly List<ChatClient> subscribers = new List<ChatClient>();
            public readonly List<KeyValuePair<string, object>> history = new List<KeyValuePair<string, object>>();
        }

        private static readonly Dictionary<string, ChatClient> _clients = new Dictionary<string, ChatClient>();
        private static readonly Dictionary<string, Channel> _channels = new Dictionary<string, Channel>();

        private static string Key(string appId, string name)
        {
            return appId + "|" + name;
        }

        internal static void Connect(ChatClient client)
        {
            ChatClient previous;
            if (_clients.TryGetValue(Key(client.AppId, client.UserId), out previous))
            {
                Disconnect(previous);
            }
            _clients[Key(client.AppId, client.UserId)] = client;
            client.CanChat = true;
            client.Enqueue(l => l.OnConnected());
        }

        internal static void Disconnect(ChatClient client)
        {
            if (!client.CanChat)
            {
                return;
            }
            client.CanChat = false;
            _clients.Remove(Key(client.AppId, client.UserId));
            foreach (Channel channel in _channels.Values)
            {
                channel.subscribers.Remove(client);
            }
            client.Enqueue(l => l.OnDisconnected());
        }

        internal static bool Subscribe(ChatClient client, string[] channels, int messagesFromHistory)
        {
            bool[] results = new bool[channels.Length];
            for (int i = 0; i < channels.Length; i++)
            {
                Channel channel = Find(client.AppId, channels[i]);
                if (!channel.subscribers.Contains(client))
                {
                    channel.subscribers.Add(client);
                }
                results[i] = true;
            }
            string[] names = (string[]) channels.Clone();
            client.Enqueue(l => l.OnSubscribed(names, results));
            foreach (string name in names)
            {
                List<KeyValuePair<string, object>> history = Find(client.AppId, name).history;
                int count = messagesFromHistory < 0 ? history.Count : Math.Min(messagesFromHistory, history.Count);
                if (count == 0)
                {
                    continue;
                }
                List<KeyValuePair<string, object>> last = history.GetRange(history.Count - count, count);
                string[] senders = last.ConvertAll(m => m.Key).ToArray();
                object[] messages = last.ConvertAll(m => m.Value).ToArray();
                client.Enqueue(l => l.OnGetMessages(name, senders, messages));
            }
            return true;
        }

        internal static bool Unsubscribe(ChatClient client, string[] channels)
        {
            foreach (string name in channels)
            {
                Find(client.AppId, name).subscribers.Remove(client);
            }
            string[] names = (string[]) channels.Clone();
            client.Enqueue(l => l.OnUnsubscribed(names));
            return true;
        }

        internal static bool Publish(ChatClient client, string channelName, object message)
        {
            Channel channel = Find(client.AppId, channelName);
            if (!channel.subscribers.Contains(client))
            {
                return false;
            }
            channel.history.Add(new KeyValuePair<string, object>(client.UserId, message));
            if (channel.history.Count > HistoryLimit)
            {
                channel.history.RemoveAt(0);
            }
            string sender = client.UserId;
            foreach (ChatClient subscriber in channel.subscribers)
            {
                subscriber.Enqueue(l => l.OnGetMessages(channelName, new[] {sender}, new[] {message}));
            }
            return true;
        }

        internal static bool SendPrivate(ChatClient client, string target, object message)
        {
            ChatClient receiver;
            if (string.IsNullOrEmpty(target) || !_clients.TryGetValue(Key(client.AppId, target), out receiver))
            {
                return false;
            }
            string sender = client.UserId;
            receiver.Enqueue(l => l.OnPrivateMessage(sender, message, sender + ":" + target));
            return true;
        }

        private static Channel Find(string appId, string name)
        {
            Channel channel;
            if (!_channels.TryGetValue(Key(appId, name), out channel))
            {
                channel = new Channel();
                _channels[Key(appId, name)] = channel;
            }
            return channel;
        }
    }
}
