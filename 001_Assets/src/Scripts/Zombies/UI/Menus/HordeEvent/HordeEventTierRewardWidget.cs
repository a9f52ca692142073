/*
 * Widget for one reward tier of a horde event: a header, a list of pooled reward item widgets, and
 * a background tinted from the reward's color string. Callers fill it with SetData for tier lists
 * or SetDataScore for a final result, then call Initialize. InitializeWidget picks the header
 * style by whether _positionLabel is assigned. It then adds one item widget per fixed item, random
 * rarity, gacha texture and resource, skipping entries equal to "none".
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventTierRewardWidget : Widget
    {
        [SerializeField] private Image _background;
        [SerializeField] private TextMeshProUGUI _tierNumber;
        [SerializeField] private LocalizedLabel _tierType;
        [SerializeField] private FormattedLocalizedLabel _positionLabel;
        [SerializeField] private TextMeshProUGUI _positionText;
        [SerializeField] private Transform _rewardList;
        [SerializeField] private Core.Game.Utils.Pools.ObjectPool _rewardItemPool;

        [Inject] private IGameStaticModel _gameStaticModel;

        /// <summary>
        /// Set by SetData or SetDataScore and read by InitializeWidget. Without a reward model the
        /// widget cleans and hides itself.
        /// </summary>
        private HordeEventRewardStaticModel _rewardModel;
        private int _tier;
        /// <summary>
        /// First position of a position tier, or -1 when the caller passes no start.
        /// </summary>
        private int _tierStart;
        private int _score;

        #region Override Methods
        
        protected override void CleanWidget()
        {
            _rewardItemPool.FreeAll();
        }

        protected override void InitializeWidget()
        {
            if (_rewardModel == null)
            {
                Clean();
                gameObject.SetActive(false);
                return;
            }
            
            // A prefab with _positionLabel shows a final position and score, so it pairs with
            // SetDataScore. Prefabs without it show tier ranges set through SetData.
            if (_positionLabel != null)
                SetFinalPositionText();
            else
                SetTierTexts();
            
            _rewardItemPool.FreeAll();
            
            // fixed_items_amount is read at the same index, so the two arrays run in parallel. The
            // random and resource arrays below are paired the same way.
            for (var i = 0; i < _rewardModel.fixed_items.Length; i++)
            {
                if (_rewardModel.fixed_items[i] == "none")
                    continue;
                
                // The item is looked up by id and shown as what it is a fragment of. A character
                // fragment takes precedence over an item fragment, and an item with neither adds
                // no widget.
                var reward = _gameStaticModel.GetItem(_rewardModel.fixed_items[i]) as ItemStaticModel;
                if (reward.FragmentCharacter != null && reward.FragmentCharacter != string.Empty)
                    AddRewardItemWidget(HordeEventRewardItemWidget.EMode.Character, reward.FragmentCharacter,
                        _rewardModel.fixed_items_amount[i]);
                else if (reward.FragmentItem != null && reward.FragmentItem != string.Empty)
                    AddRewardItemWidget(HordeEventRewardItemWidget.EMode.Item, reward.FragmentItem,
                        _rewardModel.fixed_items_amount[i]);
            }

            for (var i = 0; i < _rewardModel.random_items_rarity.Length; i++)
            {
                if (_rewardModel.random_items_rarity[i] == "none")
                    continue;
                
                AddRewardItemWidget(HordeEventRewardItemWidget.EMode.Random, _rewardModel.random_items_rarity[i],
                    _rewardModel.random_items_amount[i]);
            }
            
            // The gacha entry is a single texture and always counts as one.
            if (_rewardModel.gacha_texture != "none")
                AddRewardItemWidget(HordeEventRewardItemWidget.EMode.Gacha, _rewardModel.gacha_texture, 1);

            for (var i = 0; i < _rewardModel.resources.Length; i++)
            {
                if (_rewardModel.resources[i] == "none")
                    continue;
                
                AddRewardItemWidget(HordeEventRewardItemWidget.EMode.Resource, _rewardModel.resources[i],
                    _rewardModel.resources_amount[i]);
            }
            
            Color color;
            // The background takes the color parsed from the model's HTML-style color string.
            ColorUtility.TryParseHtmlString(_rewardModel.color, out color);
            _background.color = color;
        }
        
        #endregion

        private void SetTierTexts()
        {
            _tierNumber.text = _tier.ToString();
            _tierType.category = LocalizationSystem.ECategory.HordeEvents;
            // The checks run in order. A nonzero position gives a range such as "11-50" starting
            // from _tierStart. A tier with no position and no points shows an open range such as
            // "51+". Anything else is a score tier showing min-max points.
            if (_rewardModel.position != 0)
            {
                _tierType.key = "HE_POSITION";
                _positionText.text = _tierStart.ToString()+"-"+_rewardModel.position.ToString();
            }
            else if(_rewardModel.min_points == 0 && _rewardModel.max_points == 0)
            {
                _tierType.key = "HE_POSITION";
                _positionText.text = _tierStart.ToString()+"+";
            }
            else
            {
                _tierType.key = "HE_SCORE";
                _positionText.text = _rewardModel.min_points.ToString() + "-" + _rewardModel.max_points.ToString();
            }
            _tierType.Localize();
        }

        private void SetFinalPositionText()
        {
            // Here _tier carries the final position set by SetDataScore, and the score is
            // formatted with dot separators.
            _positionLabel.Localize(_tier.ToString());
            _tierNumber.text = _score.ToDotSeparated();
        }

        private void AddRewardItemWidget(HordeEventRewardItemWidget.EMode mode, string value, int amount)
        {
            // Each call takes one instance from the pool. CleanWidget and the FreeAll in
            // InitializeWidget return them.
            var rewardItem = _rewardItemPool.Provide();
            var comp = rewardItem.GetComponent<HordeEventRewardItemWidget>();
            comp.SetData(mode, value, amount);
            comp.Initialize();
            comp.transform.parent = _rewardList;
        }
        
        /// <summary>
        /// start is the first position of the tier's range. The reward menu omits it for tiers that
        /// have a points range.
        /// </summary>
        public void SetData(HordeEventRewardStaticModel reward, int tier, int start = -1)
        {
            _rewardModel = reward;
            _tier = tier;
            _tierStart = start;
        }

        /// <summary>
        /// Reuses _tier as the final position so that SetFinalPositionText can print it.
        /// </summary>
        public void SetDataScore(HordeEventRewardStaticModel reward, int score, int position)
        {
            _rewardModel = reward;
            _score = score;
            _tier = position;
        }
    }
}
