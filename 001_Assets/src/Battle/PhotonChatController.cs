using System;
using ExitGames.Client.Photon.Chat;
using zaltanix.corebase.user;
using UnityEngine;
using Zenject;

namespace zaltanix.chat
{
    public class PhotonChatController : MonoBehaviour, IChatClientListener
    {
        #region Inspector

        public string appId = "zombies-commands";
        public string appVersion = "1.0";
        public string[] channels = new string[0];

        #endregion

        [Inject] private UserController _userController;

        private ChatClient _client;
        private bool _connected;
        private bool _wasConnected;

        public event Action<string, string> OnMensajePrivado;

        public void SendPrivateCommand(string target, string command)
        {
            if (_connected)
            {
                _client.SendPrivateMessage(target, command);
            }
        }

        private void Update()
        {
            if (_client == null)
            {
                string userId = _userController.GetIdUser();
                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }
                _client = new ChatClient(this);
                _client.Connect(appId, appVersion, new AuthenticationValues(userId));
            }
            _client.Service();
        }

        private void OnDestroy()
        {
            if (_client != null)
            {
                _client.Disconnect();
            }
        }

        private ChatCommandExtensionBase[] Extensions
        {
            get { return GetComponents<ChatCommandExtensionBase>(); }
        }

        public void OnConnected()
        {
            _connected = true;
            foreach (ChatCommandExtensionBase extension in Extensions)
            {
                extension.OnInit(_wasConnected);
            }
            _wasConnected = true;
            if (channels.Length > 0)
            {
                _client.Subscribe(channels, 0);
            }
        }

        public void OnDisconnected()
        {
            _connected = false;
            _client = null;
            foreach (ChatCommandExtensionBase extension in Extensions)
            {
                extension.ClearHandles();
            }
        }

        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            for (int i = 0; i < messages.Length; i++)
            {
                string message = Convert.ToString(messages[i]);
                foreach (ChatCommandExtensionBase extension in Extensions)
                {
                    if (extension.FilterLocalMessages && senders[i] == _client.UserId)
                    {
                        continue;
                    }
                    if (extension.ReceiveGeneralCommand(channelName, senders[i], message))
                    {
                        break;
                    }
                }
            }
        }

        public void OnPrivateMessage(string sender, object message, string channelName)
        {
            string text = Convert.ToString(message);
            foreach (ChatCommandExtensionBase extension in Extensions)
            {
                if (extension.ReceivePrivateCommand(sender, text))
                {
                    break;
                }
            }
            OnMensajePrivado?.Invoke(sender, text);
        }

        public void OnSubscribed(string[] subscribedChannels, bool[] results)
        {
            foreach (ChatCommandExtensionBase extension in Extensions)
            {
                extension.OnChatSubscribed(subscribedChannels, results);
            }
        }

        public void OnUnsubscribed(string[] unsubscribedChannels)
        {
            foreach (ChatCommandExtensionBase extension in Extensions)
            {
                extension.OnChatUnsubscribed(unsubscribedChannels);
            }
        }
    }
}
