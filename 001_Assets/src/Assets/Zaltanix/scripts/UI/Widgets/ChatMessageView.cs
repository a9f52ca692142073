/*
 * Shows one chat message with sender, level, clan, text, arena icon and a relative timestamp. Show
 * resolves IconManager and ArenaController from the global container each time, fills the labels,
 * then calls UpdateTimeStamp. UpdateTimeStamp is public and can be called again to refresh the
 * relative time against the server clock.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Kernel;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Model.Chat;
using Zaltanix.Zombies.Model.Tournament;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ChatMessageView : View<ChatMessage>
    {
        public Image arenaIcon;
        public Text userNameLabel;
        public Text levelLabel;
        public Text guildNameLabel;
        public Text messageLabel;
        public FormattedLocalizedLabel timestampLabel;
        [SerializeField] private LayoutElement _messageLayout;

        [Header("Localization")]
        public string keyForSeconds;
        public string keyForMinutes;
        public string keyForHours;

        [Inject] private zaltanix.coreserver.controllers.ServerTimeController _serverTime;
        private ArenaController _arenaController;
        private IconManager _iconManager;

        public void UpdateTimeStamp()
        {
            int currentTime = _serverTime.GetServerTimestamp();

            // Picks the largest whole unit with integer division. A difference of 7300 shows 2
            // hours, 125 shows 2 minutes and 45 shows 45 seconds. Negative differences fall to the
            // seconds branch, since for example -10/60 is 0.
            var timeDiff = currentTime - Model.TimeStamp;

            if(timeDiff/3600 > 0)
            {
                timestampLabel.key = keyForHours;
                timestampLabel.Localize(timeDiff / 3600);
            }
            else if (timeDiff / 60 > 0)
            {
                timestampLabel.key = keyForMinutes;
                timestampLabel.Localize(timeDiff / 60);
            }
            else
            {
                timestampLabel.key = keyForSeconds;
                timestampLabel.Localize(timeDiff);
            }
        }

        protected override void Show(ChatMessage model)
        {
            // The narrower width is applied only on that device and is never set back here.
            if (IPhoneXDetector.IsIPhoneX)
            {
                _messageLayout.preferredWidth = 470f;
            }

            _iconManager = Utils.Injection.InjectionSystem.Zenject.Resolve<IconManager>();
            _arenaController = Utils.Injection.InjectionSystem.Zenject.Resolve<ArenaController>();

            userNameLabel.text = model.SenderId;
            // The stored level is shown plus one, so Level 0 shows "(1)".
            levelLabel.text = "(" + (model.Level+1) + ")";
            string clanName = string.Empty;
            // Clan ids with this prefix are shown as an empty guild name.
            if(!model.ClanId.StartsWith ("CLAN_zombies"))
            {
                clanName = model.ClanId;
            }
            guildNameLabel.text = clanName;
            messageLabel.text = model.MessageText;
            // The arena icon is chosen from the sender's Elo value.
            arenaIcon.sprite = _arenaController.FindArenaIcon(model.Elo);

            UpdateTimeStamp();
        }
    }
}
