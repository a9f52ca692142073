/*
 * Shows the chat screen as a scrolling list of pooled message views for one channel, either the
 * region channel or the player's clan channel. When the screen is shown, it hides the other menus,
 * stops the main camera and reloads the channel's stored messages. While it is shown, bus events
 * add incoming messages. Text the player types is published and also added at once as a local
 * message. Views come from the "own" or "other" pool depending on the sender. Only the newest
 * `chatMessagesLimit` views are kept, and the older ones are returned to their pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaltanix.core.game.chat;
using zaltanix.core.game.chat.events;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.utils;
using zaltanix.ui;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Chat;
using Zaltanix.Zombies.UI.Widgets;
using DoozyUI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zaltanix.Zombies.Model.Chat;
using Zaltanix.Zombies.Utils;
using Zaltanix.Core.Analytics;
using Zenject;
using ChatMessage = Zaltanix.Zombies.Model.Chat.ChatMessage;

namespace Zaltanix.Zombies.UI.Menus
{
    public class ChatMenu : Menu
    {
        [Inject]
        private Core.Game.Base.Warehouses.IWarehouse<Character> _characterWarehouse;
        [Inject]
        private ChatController _chatController;
        [Inject]
        private ChatSettings _chatSettings;
        [Inject]
        private IMessageBus _messageBus;
        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _mainCamera;
        [Inject]
        private SnapshotCamera _snapshotCamera;
        [Inject]
        private MenuProvider _menuProvider;
        [Inject]
        private UserController _userController;
        [Inject]
        private ChatMessageFactory _chatMessageFactory;
        [Inject]
        private ServerTimeController _serverTime;
        [Inject]
        private ClanSystem _clanSystem;
        [Inject]
        private IAnalyticsProvider _analyticsProvider;
        [Inject]
        private IAssertionSystem _assertionSystem;

        /// <summary>
        /// Views currently on screen, oldest first. AddMessage trims from the front, and
        /// RefreshTimeStamps walks this list.
        /// </summary>
        private List<ChatMessageView> _chatMessageViews;
        public VerticalLayoutGroup messagesParent;
        public InputField ChatInput;
        /// <summary>
        /// The inspector limits this to 10–100. Once the list holds more views than this,
        /// AddMessage frees the surplus from the front.
        /// </summary>
        [Range(10, 100)]
        public int chatMessagesLimit;

        /// <summary>
        /// The handlers are kept in fields so the same delegate instances can be passed to
        /// UnSubscribe later.
        /// </summary>
        private Action<IMessageBusEvent> _onMessageRecieveEvent = null;
        private Action<IMessageBusEvent> _onChatConnectEvent = null;
        private Action<IMessageBusEvent> _onChatDisconnectEvent = null;
        /// <summary>
        /// Set by LoadChatMessages and reset by ClearChatMessages. ShowMenu uses it to decide
        /// whether to clear before reloading.
        /// </summary>
        private bool _hasLoadedMessages = false;

        [SerializeField]
        private TabButton _tabGeneral;
        [SerializeField]
        private TabButton _tabFaction;

        private Character _user;

        public ChatMenu.EChatMenuMode ChatMenuMode;

        [SerializeField]
        ChatMessagesController _chatMessagesController;

        /// <summary>
        /// Starts true. OnFactionTabSelected forces one layout rebuild on the first switch to the
        /// faction tab, then sets it to false.
        /// </summary>
        private bool _isFirstTimeOpeningFactions = true;

        protected override void InitializeMenu()
        {
            _chatMessagesController.Initialize();
            ChatMenuMode = ChatMenu.EChatMenuMode.REGION;
            // Pads the right edge of the message list on devices the detector flags.
            if (IPhoneXDetector.IsIPhoneX)
                messagesParent.padding.right = 90;
            _chatMessageViews = new List<ChatMessageView>();
            ChatInput.characterLimit = _chatSettings.MaxMessageLength;

            // Looks up the player's character under the key "MAIN_PLAYER-" plus the user id.
            // OnInputEditionFinished reads `_user.Level` from it.
            _user = _characterWarehouse.Find("MAIN_PLAYER-" + _userController.View.Model.id_user);
        }

        protected override void ShowMenu()
        {
            // A player who is not in a clan cannot stay on the faction channel, so the tabs and
            // the mode fall back to the region channel.
            if (!_clanSystem.IsMember() && ChatMenuMode == ChatMenu.EChatMenuMode.FACTION)
            {
                _tabGeneral.Select();
                _tabFaction.Deselect();
                ChangeChatMenuMode(ChatMenu.EChatMenuMode.REGION);
            }

            // The snapshot is taken before the main camera is turned off.
            _snapshotCamera.TakeSnapshot();

            _mainCamera.Camera.enabled = false;
            RefreshTimeStamps();
            _menuProvider.GetMenu<MainMenu>("UI_MainMenu", delegate (MainMenu menu)
            {
                if (menu == null)
                    return;
                menu.Hide(false);
            });

            _menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", delegate (BaseCampMenu menu)
            {
                if (menu == null)
                    return;
                menu.Hide(false);
            });

            // Both branches reload with own messages included. The else branch first frees the
            // views left from an earlier load.
            if (!_hasLoadedMessages)
            {
                Debug.Log("Forcing LoadChatMessages!");
                LoadChatMessages(true);
            }
            else
            {
                ClearChatMessages();
                LoadChatMessages(true);
            }

            // The coroutine runs over the next two frames, after the reload above has parented the
            // new views.
            StartCoroutine(RefreshLayout());
        }

        protected override void CleanMenu()
        {
            ClearChatMessages();
        }

        protected override void HideMenu()
        {
            _mainCamera.Camera.enabled = true;
            _menuProvider.GetMenu<MainMenu>("UI_MainMenu", delegate (MainMenu menu)
            {
                if (menu == null)
                    return;
                menu.Show(true);
            });

            _menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", delegate (BaseCampMenu menu)
            {
                if (menu == null)
                    return;
                menu.Show(false);
            });

            // Returns every view to its pool, so the next ShowMenu starts from an empty list.
            ClearChatMessages();
        }

        protected override void SubscribeInternal()
        {
            _onMessageRecieveEvent = delegate (IMessageBusEvent e)
            {
                ChatMessageReceivedEvent chatMessageReceivedEvent = (ChatMessageReceivedEvent)e;
                // Own messages are skipped while the menu is visible, because
                // OnInputEditionFinished has already shown them locally. They are accepted while
                // it is hidden.
                AddMessages(chatMessageReceivedEvent.Senders, chatMessageReceivedEvent.Messages, !IsVisible);
            };
            _onChatConnectEvent = delegate (IMessageBusEvent e)
            {
                ClearChatMessages();
                // A reconnect rebuilds the list from the controller's stored messages for the
                // current mode.
                LoadChatMessages(!IsVisible);
            };
            _onChatDisconnectEvent = delegate (IMessageBusEvent e)
            {
            };

            _messageBus.Subscribe<ChatMessageReceivedEvent>(_onMessageRecieveEvent);
            _messageBus.Subscribe<ChatConnectEvent>(_onChatConnectEvent);
            _messageBus.Subscribe<ChatDisconnectEvent>(_onChatDisconnectEvent);
        }

        protected override void UnsubscribeInternal()
        {
            // Each check returns early if the bus or a handler is null, so later handlers stay
            // subscribed. Each handler is set to null after it is removed.
            if (_assertionSystem.IsEqual(null, _messageBus, "_messageBus is empty.", EErrorMode.doNotLogError))
                return;
            if (_assertionSystem.IsEqual(null, _onMessageRecieveEvent, "_onMessageReciveEvent is empty.", EErrorMode.doNotLogError))
                return;

            _messageBus.UnSubscribe<ChatMessageReceivedEvent>(_onMessageRecieveEvent);
            _onMessageRecieveEvent = null;
            if (_assertionSystem.IsEqual(null, _onChatConnectEvent, "_onChatConnectEvent is empty.", EErrorMode.doNotLogError))
                return;

            _messageBus.UnSubscribe<ChatConnectEvent>(_onChatConnectEvent);
            _onChatConnectEvent = null;
            if (_assertionSystem.IsEqual(null, _onChatDisconnectEvent, "_onChatDisconnectEvent is empty.", EErrorMode.doNotLogError))
                return;

            _messageBus.UnSubscribe<ChatDisconnectEvent>(_onChatDisconnectEvent);
            _onChatDisconnectEvent = null;
        }

        public void OnGeneralTabSelected()
        {
            // FAIL_FAST checks: a tab is only changed if its reference is still set.
            if (_assertionSystem.IsNotEqual(null, _tabGeneral, "General tab reference in chat menu lost.", EErrorMode.FAIL_FAST))
                _tabGeneral.Select();
            if (_assertionSystem.IsNotEqual(null, _tabFaction, "Faction tab reference in chat menu lost.", EErrorMode.FAIL_FAST))
                _tabFaction.Deselect();
            ChangeChatMenuMode(ChatMenu.EChatMenuMode.REGION);
        }

        public void OnFactionTabSelected()
        {
            // Players outside a clan get a localized "not in clan" notification, and the tab and
            // mode stay as they are.
            if(!_clanSystem.IsMember())
            {
                string message = LocalizationSystem.Localize("ER_NotInClan", LocalizationSystem.ECategory.Errors);
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, message, message);
                return;
            }

            _tabGeneral.Deselect();
            _tabFaction.Select();
            ChangeChatMenuMode(ChatMenu.EChatMenuMode.FACTION);

            if(_isFirstTimeOpeningFactions)
            {
                _isFirstTimeOpeningFactions = false;
                // The first switch to the faction channel forces an immediate layout pass on the
                // message list.
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesParent.rectTransform());
            }
        }

        private void ClearChatMessages()
        {
            _hasLoadedMessages = false;
            _chatMessagesController.FreeAll();
            _chatMessageViews.Clear();
        }

        /// <summary>
        /// Replaces the view list with a new one. Each stored message is handed to AddMessage, and
        /// messages sent under the player's own nick are skipped unless forceLoadOwnMessages is
        /// true.
        /// </summary>
        private void LoadChatMessages(bool forceLoadOwnMessages = false)
        {
            _chatMessageViews = new List<ChatMessageView>();
            List<ChatMessagePair> channelMessages = this._chatController.GetChannelMessages(this.GetChannelForMode(ChatMenuMode));
            if (channelMessages.Count > 0)
            {
                // Walks the stored list from the last index down to zero, so views are added in
                // the reverse of the list order.
                for (int index = channelMessages.Count - 1; index > -1; --index)
                {
                    if (channelMessages[index].SenderId == this._userController.GetNick() && !forceLoadOwnMessages)
                        Debug.Log("#CHAT# Ignoring message " + channelMessages[index].Message + " as it is from the user.");
                    else
                        AddMessage(channelMessages[index].Message as ChatMessage);
                }
            }
            _hasLoadedMessages = true;
        }

        /// <summary>
        /// Handles a batch from ChatMessageReceivedEvent. It indexes `messages` with the same index
        /// as `senders`, and each message is added with a layout refresh.
        /// </summary>
        private void AddMessages(string[] senders, IChatMessage[] messages, bool forceLoadOwnMessages = false)
        {
            if (messages.Length < 0 || senders.Length < 0)
                return;

            for (int index = 0; index < senders.Length; index++)
            {
                if (messages[index].SenderId == this._userController.GetNick() && !forceLoadOwnMessages)
                    Debug.Log("#CHAT# Ignoring message " + messages[index].MessageText + " as it is from the user.");
                else
                    AddMessage(messages[index] as ChatMessage, true);
            }
        }

        /// <summary>
        /// Resolves the pool from the sender. If a view is already bound to this exact message
        /// instance, it updates that view; otherwise it takes a new one and then trims down to the
        /// limit.
        /// </summary>
        private void AddMessage(ChatMessage message, bool refreshChat = false)
        {
            RefreshTimeStamps();

            string username = _userController.GetNick();
            bool isMine = username == message.SenderId;

            // Messages whose SenderId equals the player's nick use the "own" pool and all others
            // use the "other" pool. A missing pool drops the message.
            GenericPooledController pooledController = _chatMessagesController.FindPool(isMine ? "own" : "other");
            if (pooledController == null)
                return;

            // Uses reference equality, so the same message object never gets two views. An equal
            // but separate object does get a new view.
            ChatMessageView messageView = pooledController.Find<ChatMessage, ChatMessageView>(delegate (ChatMessage i) { return (object)i == message; });
            if (messageView != null)
            {
                messageView.UpdateView(message);
                return;
            }
            messageView = _chatMessagesController.Show(isMine ? "own" : "other", message) as ChatMessageView;
            messageView.transform.SetParent(this.messagesParent.transform);
            _chatMessageViews.Add(messageView);

            if (refreshChat)
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesParent.rectTransform());

            // For example, with a limit of 50 and 52 views, the views at indices 0 and 1 are
            // freed.
            int messagesToHide = _chatMessageViews.Count - chatMessagesLimit;
            if (messagesToHide <= 0)
                return;

            // The views are collected first and removed after the loop, so removing them cannot
            // shift the indices the loop is still reading.
            List<ChatMessageView> viewsToRemove = new List<ChatMessageView>(messagesToHide);
            for (int i = 0; i < messagesToHide; i++)
            {
                viewsToRemove.Add(_chatMessageViews[i]);
                _chatMessagesController.FreeView(_chatMessageViews[i]);
            }
            foreach (ChatMessageView message2 in viewsToRemove)
                _chatMessageViews.Remove(message2);
        }

        public void OnInputEditionFinished(string finalText)
        {
            if (string.IsNullOrEmpty(finalText))
                return;
            // Skips the submit while the EventSystem reports it is already selecting.
            if (EventSystem.current.alreadySelecting)
                return;

            // The message is published to the channel for the current mode, and then the input
            // field is cleared.
            _chatController.PublishMessage(finalText, GetChannelForMode(ChatMenuMode));
            ChatInput.text = string.Empty;

            // Builds a local copy of the sent message, because the bus copy of an own message is
            // skipped while the menu is visible.
            IChatMessage chatMessage = _chatMessageFactory.Create();
            chatMessage.SenderId = _userController.GetNick();
            chatMessage.MessageText = finalText;
            chatMessage.Elo = _userController.GetElo();
            chatMessage.Level = _user.Level;

            // Players outside a clan send an empty ClanId.
            if (_clanSystem.IsMember())
                chatMessage.ClanId = _userController.View.Model.clanName;
            else
                chatMessage.ClanId = string.Empty;

            // Uses server time rather than device time, so the local copy's timestamp matches
            // those of received messages.
            chatMessage.TimeStamp = _serverTime.GetServerTimestamp();
            AddMessage(chatMessage as ChatMessage, true);
        }

        private void RefreshTimeStamps()
        {
            for (int i = 0; i < _chatMessageViews.Count; i++)
            {
                _chatMessageViews[i].UpdateTimeStamp();
            }
        }

        /// <summary>
        /// Turns the layout group off for a frame and back on for another frame, then forces a
        /// rebuild, so the group recomputes the positions of the newly parented views.
        /// </summary>
        private IEnumerator RefreshLayout()
        {
            messagesParent.enabled = false;
            yield return new WaitForEndOfFrame();
            messagesParent.enabled = true;
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesParent.rectTransform());
        }

        /// <summary>
        /// Every mode change discards the current views and reloads the new channel, including the
        /// player's own messages.
        /// </summary>
        public void ChangeChatMenuMode(ChatMenu.EChatMenuMode mode)
        {
            ChatMenuMode = mode;
            ClearChatMessages();
            LoadChatMessages(true);
        }

        /// <summary>
        /// For example, a suffix of "clan_" and a clanId of "42" give the channel "clan_42". Any
        /// other mode gives an empty string.
        /// </summary>
        public string GetChannelForMode(ChatMenu.EChatMenuMode mode)
        {
            switch (mode)
            {
                case ChatMenu.EChatMenuMode.REGION:
                    return this._chatController.chatRegion;
                case ChatMenu.EChatMenuMode.FACTION:
                    return this._chatSettings.ClanChannelSuffix + this._userController.View.Model.clanId;
                default:
                    return string.Empty;
            }
        }

        public enum EChatMenuMode
        {
            REGION,
            FACTION
        }
    }
}
