/*
 * Shows an enemy's nickname and level, and passes clicks to a single callback set from outside.
 */
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class EnemyWidget : Widget
    {
        public Enemy enemy { set; get; }
        
        [Header("References")]
        public TextMeshProUGUI NameLabel;
        public TextMeshProUGUI LevelLabel;

        public Transform AttackWidgetPivotLeft;
        public Transform AttackWidgetPivotRight;

        public delegate void OnClicked(EnemyWidget widget);
        /// <summary>
        /// Only one callback is held, so each SetClickCallBack call replaces the previous one.
        /// </summary>
        private OnClicked _clickCallback;

        protected override void InitializeWidget()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            // The position is reset before the enemy check, so it happens even when no enemy is
            // set.
            rectTransform.localPosition = Vector3.zero;

            if (enemy == null)
            {
                return;
            }

            NameLabel.text = enemy.Nick;
            // The level is shown one-based: a stored Level of 0 displays as "1".
            LevelLabel.text = (enemy.Level + 1).ToString();
        }

        protected override void CleanWidget()
        {
        }

        public void SetClickCallBack(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        public void OnClick()
        {
            // With no callback set, clicks are ignored.
            if (_clickCallback != null)
            {
                _clickCallback(this);
            }
        }
    }
}
