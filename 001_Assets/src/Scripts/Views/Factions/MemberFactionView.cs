/*
 * Draws one row of a clan member list: position, rank icon and label, arena icon, nick with level,
 * and Elo. The position comes from a static counter that goes up on every Show and is shared by
 * all instances. Callers therefore have to call ResetIndex before filling a list and show the rows
 * in order. Clicking the row passes this view to OnMemberClicked.
 */
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Factions
{
    public class MemberFactionView : View<ClanMember>
    {
        [Inject]
        private IconManager _iconManager;
        [Inject]
        private GameStaticModel _staticModel;
        [Inject]
        private ClanSystem _clanSystem;
        [Inject(Id = "localplayer")]
        private Model.User.UserModel _player;

        [SerializeField]
        private Image _positionBackground;
        [SerializeField]
        private Image _factionRankIcon;
        [SerializeField]
        private Image _arenaRankIcon;
        [SerializeField]
        private TextMeshProUGUI _rank;
        [SerializeField]
        private TextMeshProUGUI _position;
        [SerializeField]
        private TextMeshProUGUI _elo;
        [SerializeField]
        private Text _name;

        public Action<MemberFactionView> OnMemberClicked;

        /// <summary>
        /// Shared by every MemberFactionView. It starts at 1 and is reset only by ResetIndex.
        /// </summary>
        private static int _memberIndex = 1;

        protected override void Show(ClanMember model)
        {
            // Leadership is checked against the local player's clan. The chosen string is used
            // both as the icon name and as the localization key for the rank text.
            string rankIcon = _clanSystem.IsLeader(model.Id, _player.clanId) ? "leader" : "rank1";
            int memberIndex = _memberIndex;
            // Positions 1 to 3 get their own background, and every other position uses 4. The
            // fifth row uses "tab_position_ranking_4".
            string positionBackgroundSprite = "tab_position_ranking_" + (memberIndex < 0 || memberIndex > 3 ? 4 : memberIndex);

            _positionBackground.sprite = _iconManager.Get(positionBackgroundSprite);
            _factionRankIcon.sprite = _iconManager.Get(rankIcon);
            _arenaRankIcon.sprite = FindArenaIcon(model.elo);

            // The level is shown plus one, so a stored level of 0 shows as [1].
            int modelLevel = model.level + 1;
            _name.text = Zaltanix.Zombies.Model.User.UserModel.FormatNick(model.nick) + " <size=20>[" + modelLevel + "] </size>";

            _rank.text = LocalizationSystem.Localize(rankIcon, LocalizationSystem.ECategory.UI);
            _position.text = memberIndex + ".";
            _elo.text = model.elo.ToString();

            // Increasing the counter after drawing gives the next row the next position.
            _memberIndex++;
        }

        public static void ResetIndex()
        {
            _memberIndex = 1;
        }

        public void OnClickCallback()
        {
            OnMemberClicked?.Invoke(this);
        }

        /// <summary>
        /// Returns the pin of the first arena, in the order of Arenas, whose range includes min_elo
        /// and excludes max_elo. An arena from 1000 to 1500 matches Elo 1000 but not 1500. If no
        /// arena matches, it returns null.
        /// </summary>
        protected Sprite FindArenaIcon(int elo)
        {
            foreach (string arena in _staticModel.Arenas)
            {
                var staticModel = _staticModel.GetArena(arena) as ArenaStaticModel;
                if (elo >= staticModel.min_elo && elo < staticModel.max_elo)
                {
                    return _iconManager.Get(staticModel.pin);
                }
            }

            return null;
        }
    }
}
