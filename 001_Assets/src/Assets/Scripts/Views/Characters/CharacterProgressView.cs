/*
 * Shows a character's upgrade progress, meaning how many level-up items the local player holds
 * against how many are needed, through a label, slider, animation and tinted child graphics. Show
 * reads the held quantity and picks either the normal progress display or the max-level display.
 * ShowTemplate instead hides the bar and shows a "not found" text. RefreshProgress either sets the
 * display at once or tweens from the previously shown count, then after a pause re-reads the model
 * and snaps to its final state.
 */
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Systems;
using TMPro;
using UnityEngine;
using Zenject;
using System;
using DG.Tweening;
using UnityEngine.UI;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Game;
using Zaltanix.Frameworks.MVC;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Views.Characters
{
    public class CharacterProgressView : View<Character>
    {
        public TextMeshProUGUI progressLabel;
        public LocalizedLabel progressLocalizedLabel;
        public Slider progressBar;
        public GameObject progressIcon;
        public TextMeshProUGUI upgradeCostLabel;
        
        public Animation animator;

        [Header("Colors")]
        public Color normalColor;
        public Color upgradeReadyColor;
        public Color maxColor;

        [Inject] private OneShotFXSystem _oneShotFxSystem;

        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;

        /// <summary>
        /// The current value from the last RefreshProgress call; an animated refresh tweens from
        /// here.
        /// </summary>
        private int _currentFragments = 0;
        private int _requiredFragments = 0;
        /// <summary>
        /// These are the game's own IInitializable (aliased above), not Zenject's; children are
        /// re-initialized on every Show or ShowTemplate.
        /// </summary>
        private IInitializable[] _initializables = null;
       
        protected override void Show(Character model)
        {
            // Re-enables the bar and icon that ShowTemplate hides.
            progressBar.gameObject.SetActive(true);
            progressIcon.SetActive(true);
            _initializables = GetComponentsInChildren<IInitializable>();
            for (int i = 0; i < _initializables.Length; i++)
            {
                _initializables[i].Initialize();
            }

            int currentLevelUpItemQuantity = _gameDynamicModel.GetItemQuantity(Model.LevelUpItem);

            // The cost shows EvolutionAmount at the current level, while the required count uses
            // EvolutionQuantity at the next level. For example, at level 2 the cost reads index 2
            // and the required count reads index 3, and only below MaxLevel.
            upgradeCostLabel.text = IntExtensions.ToDotSeparated(model.Template.EvolutionAmount[Model.Level]);

            if(model.MaxLevel > model.Level)
            {
                RefreshProgress(currentLevelUpItemQuantity, model.Template.EvolutionQuantity[Model.Level+1], false, null);
            }
            else
            {
                RefreshProgressMaxLevel(currentLevelUpItemQuantity);
            }
        }

        public void ShowTemplate(CharacterStaticModel template)
        {
            _initializables = GetComponentsInChildren<IInitializable>();
            for (int i = 0; i < _initializables.Length; i++)
            {
                _initializables[i].Initialize();
            }
            progressBar.gameObject.SetActive(false);
            progressIcon.SetActive(false);

            // The key and category are set before Localize so the label resolves the new text.
            progressLocalizedLabel.key = "UI_CHARACTER_NOT_FOUND";
            progressLocalizedLabel.category = LocalizationSystem.ECategory.UI;
            progressLocalizedLabel.Localize();
        }

        #region Methods
        public void RefreshProgressMaxLevel(int current)
        {
            // Fills the bar and shows "current/max" with a literal max, then tints every
            // IColorable child.
            progressLabel.text = IntExtensions.ToDotSeparated(current) + "/" + "max";
            progressBar.value = 1.0f;
            IColorable[] mButtonImages = GetComponentsInChildren<IColorable>();
            foreach (var mButtonImage in mButtonImages)
            {
                mButtonImage.Paint(maxColor);
            }
        }

        public void RefreshProgress(int current, int max, bool animated = true, Action onFinishedCallback = null)
        {
            if (animated == false)
            {
                progressLabel.text = IntExtensions.ToDotSeparated(current) + "/" + IntExtensions.ToDotSeparated(max);
                // For example, 30 of 40 gives a bar value of 0.75. Reaching or passing max
                // switches the tint and animation to the upgrade-ready variants.
                progressBar.value = current / (float) max;

                IColorable[] mButtonImages = GetComponentsInChildren<IColorable>();
                foreach (var mButtonImage in mButtonImages)
                {
                    if (current >= max)
                        mButtonImage.Paint(upgradeReadyColor);
                    else
                        mButtonImage.Paint(normalColor);
                }
                if(current>=max)
                    animator.Play("CharacterProgressView@UpgradeAvailable");
                else
                    animator.Play("CharacterProgressView@Idle");
            }
            else
            {
                progressLabel.text = IntExtensions.ToDotSeparated(current) + "/" + IntExtensions.ToDotSeparated(max);
                animator.Play("CharacterProgressView@Upgrading");
                _oneShotFxSystem.Play("FX_LevelUpBar", transform.position); 
                Debug.Log("Tweening from " + _currentFragments + " to " + current);

                var sequence = DOTween.Sequence();
                
                // The tween runs from the previous call's value to the new one over 2 s, updating
                // label and bar on each step.
                int value = _currentFragments;

                sequence.Append(DOTween.To
                (
                    () => value,
                    (x) => {
                        value = x; 
                        progressLabel.text = IntExtensions.ToDotSeparated(value) + "/" + IntExtensions.ToDotSeparated(max);
                        progressBar.value = value/(float)max;
                    },
                    current,
                    2.0f
                ));
                // After a further 3 s hold, it re-reads the held quantity and redraws without
                // animation, using Model.FragmentsRequired as the target below max level.
                sequence.AppendInterval(3.0f);
                sequence.AppendCallback(() =>
                {
                    int currentLevelUpItemQuantity = _gameDynamicModel.GetItemQuantity(Model.LevelUpItem);

                    if(Model.MaxLevel > Model.Level)
                    {
                        RefreshProgress(currentLevelUpItemQuantity, Model.FragmentsRequired, false, null);
                    }
                    else
                    {
                        RefreshProgressMaxLevel(currentLevelUpItemQuantity);
                    }
                });
                sequence.Play();

                // An independent sequence fires onFinishedCallback after 1 s, well before the 5 s
                // main sequence ends.
                Sequence callbackSequence = DOTween.Sequence();
                callbackSequence.AppendInterval(1.0f);
                callbackSequence.AppendCallback(()=>
                {
                    if(onFinishedCallback != null)
                    {
                        onFinishedCallback();
                    }
                });
                callbackSequence.Play();
            }

            // Stored immediately, even while a tween runs, so the next animated call starts from
            // this target.
            _currentFragments = current;
            _requiredFragments = max;
        }
        #endregion
    }
}
