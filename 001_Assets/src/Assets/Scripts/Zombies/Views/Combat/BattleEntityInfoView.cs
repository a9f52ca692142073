/*
 * Floats a level label and health bar over a battle entity. Show works out whether the target is a
 * character, a room improvement or an obstacle, binds the health bar to its model and subscribes
 * to its health, so the view shows while health is above zero and hides at zero or below. Update
 * keeps the view over its target only while it is visible. Clean and OnDeath end the subscription
 * and detach the target.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Views.Combat
{
    public class BattleEntityInfoView : View<BattleEntityInfo>
    {
        [Header("Parameters")]
        public Color allyColor;
        public Color enemyColor;
        public Color leaderColor;
        public float HeightOffset = 2f;
        public float ZDepthPosition = -4f;

        [Header("References")]
        public TextMeshProUGUI levelLabel;
        public UnityEngine.UI.Image levelBackground;
        public UnityEngine.UI.Image leaderLevelBackground;
        public HealthBar healthBar;
        public UnityEngine.UI.Image healthBarHandle;
        public CanvasGroup CanvasGroup;

        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private IAssertionSystem _assertionSystem;

        private float _maximumHp;
        private float _currentHp;
        public Transform Target;
        /// <summary>
        /// Health subscription made in Show and disposed in Clean.
        /// </summary>
        private IDisposable _subscription;

        /// <summary>
        /// Only leader characters start visible; other characters, room improvements and obstacles
        /// start hidden until a health change arrives. A target matching none of the three gets no
        /// binding and no subscription. Visibility is applied after subscribing, so it overrides
        /// anything the subscription set while Show ran.
        /// </summary>
        protected override void Show(BattleEntityInfo model)
        {
            ITargeteable target = model.Target.GetComponent<ITargeteable>();

            CharacterView character = target as CharacterView;
            RoomImprovementView roomImprovement = target as RoomImprovementView;
            ObstacleView obstacle = target as ObstacleView;

            bool shouldBeHidden = true;

            healthBar.Initialize();

            if (character != null)
            {
                healthBar.BindTo(character.Model);
                _subscription = character.Model.Data.current_health.Subscribe(OnHealthChanges);

                if (character.Model.IsLeader)
                    shouldBeHidden = false;
            }
            else if (roomImprovement != null)
            {
                // Room improvements sit lower; this overwrites the field on the instance, so the
                // smaller offset stays for later uses of this view.
                HeightOffset = 1f;
                healthBar.BindTo(roomImprovement.Model);
                _subscription = roomImprovement.Model.rxCurrentHp.Subscribe(OnHealthChanges);
            }
            else if (obstacle != null)
            {
                healthBar.BindTo(obstacle.Model);
                _subscription = obstacle.Model.rxCurrentHp.Subscribe(OnHealthChanges);
            }

            levelLabel.text = (model.Level + 1).ToString();

            Target = model.Target;
            PositionOver(Target.position);
            
            if (shouldBeHidden)
                Hide();
            else
                Show();
        }

        /// <summary>
        /// Raises the point by HeightOffset and pins z to ZDepthPosition: with the defaults, a
        /// target at (3, 1, 0) puts the view at (3, 3, -4).
        /// </summary>
        public void PositionOver(Vector3 position)
        {
            Vector3 positionOver = position + (Vector3.up * HeightOffset);
            positionOver.z = ZDepthPosition; 
            transform.position = positionOver;
        }

        public void Show()
        {
            // This error is temporal, for some odd reason it get called on the middle room when the app goes to background and
            // resumed.
            if (CanvasGroup == null)
                return;
                
            CanvasGroup.alpha = 1;
        }

        public void Hide()
        {
            // This error is temporal, for some odd reason it get called on the middle room when the app goes to background and
            // resumed.
            if (CanvasGroup == null)
                return;

            CanvasGroup.alpha = 0;
        }

        /// <summary>
        /// Zero counts as dead: a health of 0 hides the view and 0.1 shows it.
        /// </summary>
        private void OnHealthChanges(float health)
        {
            if (health > 0)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// The leader version swaps to the leader background and recolours only the health handle;
        /// AsEnemy and AsAlly restore the normal background and tint both it and the handle.
        /// </summary>
        public void AsLeader()
        {
            leaderLevelBackground.gameObject.SetActive(true);
            levelBackground.gameObject.SetActive(false);

            healthBarHandle.color = leaderColor;
        }

        public void AsEnemy()
        {
            leaderLevelBackground.gameObject.SetActive(false);
            levelBackground.gameObject.SetActive(true);

            levelBackground.color = enemyColor;
            healthBarHandle.color = enemyColor;
        }

        public void AsAlly()
        {
            leaderLevelBackground.gameObject.SetActive(false);
            levelBackground.gameObject.SetActive(true);

            levelBackground.color = allyColor;
            healthBarHandle.color = allyColor;
        }

        public void OnDeath()
        {
            Hide();
            Clean();
        }

        /// <summary>
        /// The subscription is disposed before the bar is reset so later health changes cannot show
        /// the view again; clearing Target makes Update stop moving it.
        /// </summary>
        public override void Clean()
        {
            if(_subscription != null)
            {
                _subscription.Dispose();
            }
            
            healthBar.Initialize();
            Hide();
            Target = null;
            base.Clean();
        }

        private void Update()
        {
            if (Target == null) return;
            // A hidden view is not moved; once shown again it snaps over the target on the next
            // frame.
            if (CanvasGroup.alpha == 0) return;

            PositionOver(Target.position);
        }
    }
}
