/*
 * Fills one row of a ranking list, used as an EnhancedScroller cell, from a
 * PlayerRankingItemModel: the formatted name, level in parentheses, score and arena icon. The
 * ranking position is set separately through SetRankingPosition, which chooses the frame sprite
 * and its tint. The fame, score and arena icon widgets are optional; any left unassigned is
 * skipped.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Model.Ranking;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Frameworks.MVC;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Ranking
{
    public class PlayerRankingView : View<PlayerRankingItemModel>, IEnhancedScrollerCellView
    {
        [SerializeField] private Image _positionFrame;
        [SerializeField] private TextMeshProUGUI _positionLabel;
        [SerializeField] private Text _playerNameLabel;
        [SerializeField] private TextMeshProUGUI _playerLevelLabel;
        [SerializeField] private Text _clanNameLabel;
        [SerializeField] private Image _arenaIcon;
        [SerializeField] private TextMeshProUGUI _fameLabel;
        [SerializeField] private FormattedLocalizedLabel _scoreLabel;

        [Inject] private IconManager _iconManager;
        [Inject] private ArenaController _arenaController;

        private int _position;
        private const string LEVEL_FORMAT = "({0})";

        /// <summary>
        /// These are the IEnhancedScrollerCellView properties; this class only stores them.
        /// </summary>
        public bool active { get; set; }
        public string cellIdentifier { get; set; }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }

        protected override void Show(PlayerRankingItemModel model)
        {
            // The exact nick "guest" is shown as is, and every other nick goes through
            // UserModel.FormatNick.
            if (model.nick != "guest")
            {
                _playerNameLabel.text = UserModel.FormatNick(model.nick);
            }
            else
            {
                _playerNameLabel.text = model.nick;
            }

            // The displayed level is the model level plus one, so level 4 shows "(5)".
            _playerLevelLabel.text = string.Format(LEVEL_FORMAT, (model.level + 1).ToString()) ;
            // The clan label is always cleared here.
            _clanNameLabel.text = string.Empty;
            if (_fameLabel != null)
            {
                _fameLabel.text = model.ranking_score.ToDotSeparated("N0");
            }
            if(_scoreLabel != null)
            {
                _scoreLabel.Localize(model.ranking_score.ToDotSeparated("N0"));
            }
            if (_arenaIcon != null)
            {
                // The arena icon is chosen from the ranking score, not from a stored arena.
                _arenaIcon.sprite = _arenaController.FindArenaIcon(model.ranking_score); 
            }
        }

        public void SetRankingPosition(int position)
        {
            _position = position;
           _positionLabel.text = position.ToString();
            RefreshPositionFrame();
        }

        private void RefreshPositionFrame()
        {
            string iconName = "tab_position_ranking_";
            Color color;

            // Positions 1 to 3 get their own sprites ("tab_position_ranking_1" to "_3") in white.
            // Every other value, including 0 and negatives, uses the "_4" sprite tinted grey
            // (130,130,130).
            if (_position >= 1 && _position <= 3)
            {
                iconName += _position.ToString();
                color = Color.white;
            }
            else
            {
                iconName += "4";
                color = new Color32(130, 130, 130, 255);
            }

            _positionFrame.sprite = _iconManager.Get(iconName);
            _positionFrame.color = color;
        }

        /// <summary>
        /// Nothing is redrawn here; the content comes from Show and SetRankingPosition.
        /// </summary>
        public void RefreshCellView()
        {
        }
    }
}
