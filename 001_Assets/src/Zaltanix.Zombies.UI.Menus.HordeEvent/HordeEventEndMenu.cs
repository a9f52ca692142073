/*
 * Plays the horde-event end screen, which reveals the score in stages. The event model is stored
 * by BindModel or SetEvent, and the event title is localized in InitializeMenu. ShowMenu resets
 * the visuals and shows whether each bonus item is owned, then starts a chain: AnimateScore, then
 * AnimateStaticBonus, then AnimateConsumableBonus. Each step starts the next from its sequence's
 * OnComplete, and the last step scales in the continue button. The accept button finishes tweens
 * tied to this menu and loads the scene with id 1 from the kernel settings.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Warehouses.Managers;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.kernel;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Zombies.Utils.UI;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventEndMenu : Menu
    {
        #region Fields

        /// <summary>
        /// Set from the model's TitleKey in the HordeEvents localization category.
        /// </summary>
        [SerializeField] private LocalizedLabel _eventTitle;
        [SerializeField] private GameObject _dontHaveStaticItemText;
        [SerializeField] private GameObject _dontHaveConsumableItemText;
        /// <summary>
        /// Hidden at scale zero in ShowMenu and only scaled back to 1 as the last step of
        /// AnimateConsumableBonus.
        /// </summary>
        [SerializeField] private RectTransform _continueButton;
        [SerializeField] private Image _staticItemImage;
        [SerializeField] private Image _consumableItemImage;
        [SerializeField] private TextMeshProUGUI _scoreText;

        /// <summary>
        /// Applied to a bonus item icon when the player owns that item; _hasNoItemMaterial is
        /// applied when they don't.
        /// </summary>
        [SerializeField] private Material _hasItemMaterial;
        [SerializeField] private Material _hasNoItemMaterial;

        [SerializeField] private Animation _staticMagicMultiplier;
        [SerializeField] private Animation _consumableMagicMultiplier;

        [SerializeField] private ParticleSystem _staticFailParticles;
        [SerializeField] private ParticleSystem _consumableFailParticles;
        [SerializeField] private ParticleSystem _scoreParticles;

        [Inject] private IconManager _iconManager;
        [Inject] private HordeEventController _hordeEventController;
        [Inject] private HordeEventSystem _hordeEventSystem;
        [Inject] private zaltanix.kernel.Kernel _kernel;

        /// <summary>
        /// Must be set before the menu is shown, because ShowMenu hides the menu right away when
        /// this is null.
        /// </summary>
        private HordeEventModel _hordeEventModel;

        /// <summary>
        /// Seconds spent on each reveal step; the success and fail times differ, so the chain's
        /// total length depends on which bonus items are owned.
        /// </summary>
        private float _staticParticlesDuration = 2;
        private float _bonusParticleDuration = 1.3f;

        private float _staticFailDuration = 1.5f;
        private float _bonusFailDuration = 1.5f;

        private float _punchDuration = 0.3f;
        private float _startWaitDuration = 1.25f;

        #endregion

        #region Protected Methods

        protected override void CleanMenu()
        {
        }

        protected override void HideMenu()
        {
        }

        public override void OnCloseButtonClick()
        {
        }

        protected override void InitializeMenu()
        {
            // Without a model there is no title key, so the label is left untouched.
            if (_hordeEventModel == null)
                return;

            _eventTitle.key = _hordeEventModel.TitleKey;
            _eventTitle.category = LocalizationSystem.ECategory.HordeEvents;
            _eventTitle.Localize();
        }

        /// <summary>
        /// Picks each icon's sprite and material by ownership and shows the "don't have" text only
        /// for missing items; needs at least one entry in StaticBonusTemplateItems.
        /// </summary>
        private void SetBonusElements()
        {
            // Only the first static bonus template is shown, even when the model lists several.
            _staticItemImage.sprite = _iconManager.Get(_hordeEventModel.StaticBonusTemplateItems[0].id);
            if (_hordeEventSystem.HasStaticScoreBonusItem(_hordeEventModel))
            {
                _staticItemImage.material = _hasItemMaterial;
                _dontHaveStaticItemText.SetActive(false);
            }
            else
            {
                _staticItemImage.material = _hasNoItemMaterial;
                _dontHaveStaticItemText.SetActive(true);
            }

            _consumableItemImage.sprite = _iconManager.Get(_hordeEventModel.GetBonusScoreConsumableItemTemplate().id);
            if (_hordeEventSystem.HasConsumableScoreBonusItem(_hordeEventModel))
            {
                _consumableItemImage.material = _hasItemMaterial;
                _dontHaveConsumableItemText.SetActive(false);
            }
            else
            {
                _consumableItemImage.material = _hasNoItemMaterial;
                _dontHaveConsumableItemText.SetActive(true);
            }
        }
        
        protected override void ShowMenu()
        {
            if (_hordeEventModel == null)
            {
                // A model that is null or not a HordeEventModel (BindModel casts with 'as') ends
                // here, so no animation starts.
                Hide(false);
                return;
            }

            _staticMagicMultiplier.gameObject.SetActive(false);
            _consumableMagicMultiplier.gameObject.SetActive(false);
            // The score starts at "0" and is replaced during the chain by the base score, then the
            // doubled score, then the final score.
            _scoreText.text = "0";
            SetBonusElements();
            _continueButton.localScale = Vector2.zero;

            AnimateScore();
        }

        public override void BindModel(IModel model)
        {
            SetEvent(model as HordeEventModel);
        }

        #endregion
        
        #region Public Methods

        public void SetEvent(HordeEventModel hordeEventModel)
        {
            _hordeEventModel = hordeEventModel;
        }

        public void OnAcceptButtonClicked()
        {
            if (!IsVisible)
                return;

            DOTween.Complete(this, false);

            var sceneModel = _kernel.settings.GetSceneById(1);
            _kernel.EnterScene(sceneModel, null);
        }

        /// <summary>
        /// Holds for _startWaitDuration, then shows the base score with particles and a sound,
        /// punches the text, and holds again; with the default values that takes 1.25 + 0.3 + 1.25
        /// = 2.8 s before AnimateStaticBonus runs.
        /// </summary>
        private void AnimateScore()
        {
            var scoreTextTransform = _scoreText.transform;
            var sequence = DOTween.Sequence();

            // The X-scale tween to 1 works as the timed wait here; its OnComplete is what reveals
            // the number.
            sequence.Append(scoreTextTransform.DOScaleX(1, _startWaitDuration).OnComplete(() =>
            {
                var score = _hordeEventController.GetBaseScore();
                _scoreText.text = score.ToDotSeparated("N0");
                _scoreParticles.Play();
                _audioSystem.Play("multiplier_x2", AudioSystem.ECategory.UI);
            }));
            sequence.Append(scoreTextTransform.DOPunchScale(Vector2.one, _punchDuration));
            sequence.Append(scoreTextTransform.DOScaleX(1, _startWaitDuration));

            sequence.Play().OnComplete(AnimateStaticBonus);
        }

        /// <summary>
        /// Plays the static multiplier or the fail particles first, then waits 2 s (owned) or 1.5 s
        /// (not owned) before going on to the consumable step.
        /// </summary>
        private void AnimateStaticBonus()
        {
            if (_hordeEventSystem.HasStaticScoreBonusItem(_hordeEventModel))
            {
                _staticMagicMultiplier.gameObject.SetActive(true);
                _staticMagicMultiplier.Play();
                _audioSystem.Play("prev_multiplier_x2", AudioSystem.ECategory.UI);
            }
            else
            {
                _staticFailParticles.Play();
                _audioSystem.Play("prev_multiplier__fail_x2", AudioSystem.ECategory.UI);
            }

            var scoreTextTransform = _scoreText.transform;
            var sequence = DOTween.Sequence();
            var showParticleTime = _hordeEventSystem.HasStaticScoreBonusItem(_hordeEventModel)
                ? _staticParticlesDuration
                : _staticFailDuration;

            if (_hordeEventSystem.HasStaticScoreBonusItem(_hordeEventModel))
            {
                sequence.Append(scoreTextTransform.DOScaleX(1, showParticleTime).OnComplete(() =>
                {
                    // Owning the static item shows double the base score, for example 1500 becomes
                    // 3000. This doubled value comes from this code and not from the controller.
                    int score = _hordeEventController.GetBaseScore() * 2;
                    _scoreText.text = score.ToDotSeparated("N0");
                    _scoreParticles.Play();
                    _audioSystem.Play("multiplier_x2", AudioSystem.ECategory.UI);
                }));
                sequence.Append(scoreTextTransform.DOPunchScale(Vector2.one, _punchDuration));
            }
            else
            {
                sequence.Append(scoreTextTransform.DOScaleX(1, showParticleTime));
                // The fail sound plays when the sequence is built, not after the wait.
                _audioSystem.Play("fail_x2", AudioSystem.ECategory.UI);
            }

            sequence.Play().OnComplete(AnimateConsumableBonus);
        }

        /// <summary>
        /// The final step. If the consumable item is owned, it waits 1.3 s, shows the controller's
        /// final score and punches the text; otherwise it waits 1.5 s. Either way it then scales in
        /// the continue button over 0.3 s.
        /// </summary>
        private void AnimateConsumableBonus()
        {
            if (_hordeEventSystem.HasConsumableScoreBonusItem(_hordeEventModel))
            {
                _consumableMagicMultiplier.gameObject.SetActive(true);
                _consumableMagicMultiplier.Play();
                _audioSystem.Play("prev_multiplier_x2", AudioSystem.ECategory.UI);
            }
            else
            {
                _consumableMagicMultiplier.gameObject.SetActive(false);
                _consumableFailParticles.Play();
                _audioSystem.Play("prev_multiplier__fail_x2", AudioSystem.ECategory.UI);
            }

            var scoreTextTransform = _scoreText.transform;
            var sequence = DOTween.Sequence();
            var showParticleTime = _hordeEventSystem.HasConsumableScoreBonusItem(_hordeEventModel)
                ? _bonusParticleDuration
                : _bonusFailDuration;

            if (_hordeEventSystem.HasConsumableScoreBonusItem(_hordeEventModel))
            {
                sequence.Append(scoreTextTransform.DOScaleX(1, showParticleTime).OnComplete(() =>
                {
                    if (_hordeEventSystem.HasConsumableScoreBonusItem(_hordeEventModel))
                    {
                        // The final score comes from CalculateFinalScore, so any consumable
                        // multiplier is applied there rather than in this menu.
                        _scoreText.text = _hordeEventController.CalculateFinalScore().ToDotSeparated("N0");
                        _scoreParticles.Play();
                        _audioSystem.Play("multiplier_x2", AudioSystem.ECategory.UI);
                    }
                }));
                sequence.Append(scoreTextTransform.DOPunchScale(Vector2.one, _punchDuration));
            }
            else
            {
                _audioSystem.Play("fail_x2", AudioSystem.ECategory.UI);
                sequence.Append(scoreTextTransform.DOScaleX(1, showParticleTime));
            }

            // The continue button appears only after every reveal step has finished.
            sequence.Append(_continueButton.DOScale(1, _punchDuration));
            sequence.Play();
        }

        #endregion
    }
}
