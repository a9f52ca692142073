/*
 * Plays a gacha opening. ShowMenu swaps the gameplay camera for the box camera and switches the
 * music. It then builds one DOTween sequence that drops and opens the box and activates each prize
 * widget in its container, with particles and a rising-pitch sound. Prizes start hidden: once the
 * sequence ends, a card click (from the message bus) or a background click reveals them one at a
 * time with rarity effects. The exit button stays hidden until no shown prize is left unrevealed.
 * HideMenu restores the camera and music and runs OnFinishAction, and CleanMenu returns widgets,
 * effects and the box to their pools.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Widgets.Gacha;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Gacha;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using static Zaltanix.Core.Game.Audio.AudioSystem;

namespace Zaltanix.Zombies.UI.Menus.Gacha
{
    /// <summary>
    /// InitializeMenu takes this component as the prize widget pool, keyed by the prize type's enum
    /// name.
    /// </summary>
    [RequireComponent(typeof(PooledByTypeController))]
    public class GachaOpeningMenu : Menu
    {

        #region Inspector

        [Header("References")]
        [SerializeField]
        private Transform[] _prizesContainers;
        [SerializeField]
        private Button _exitButton;
        [SerializeField]
        private Button _backgroundButton;
        [SerializeField]
        private Camera _boxCamera;
        [SerializeField]
        private PoolByType _boxPool;
        [SerializeField]
        private PoolByType _fxPool;


        /// <summary>
        /// Delays are seconds handed to DOTween AppendInterval; the start and box delays are
        /// skipped when the box cannot be set up.
        /// </summary>
        [Header("Parameters")]
        [SerializeField]
        private float _startDelay;
        [SerializeField]
        private float _openBoxDelay;
        [SerializeField]
        private float _showPrizesDelay;
        [SerializeField]
        private float _betweenPrizesDelay;
        [SerializeField]
        private string _music;
        [SerializeField]
        private string _prizeAppearsSound;
        /// <summary>
        /// Added to the pitch once per shown prize: with 0.1 the first prize sounds at 1.1, the
        /// second at 1.2.
        /// </summary>
        [SerializeField]
        private float _prizeAppearsPitch;

        #endregion

        #region Dependencies

        [Inject]
        private IMessageBus _messageBus;

        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _gameplayCamera;

        [Inject]
        private GachaSystem _gachaSystem;

        #endregion

        #region Properties

        public Action OnFinishAction { get; set; }
        /// <summary>
        /// Read by ShowMenu, which needs it set (non-null) before the menu shows.
        /// </summary>
        public GachaPrizeModel[] Prizes { get; set; }
        /// <summary>
        /// Key asked of the box pool; a key it cannot provide leaves the opening without a box.
        /// </summary>
        public string Box { get; set; }
        /// <summary>
        /// Context and GachaId go into each resource prize analytics event.
        /// </summary>
        public string Context { get; set; }
        public string GachaId { get; set; }

        #endregion

        #region Members

        private PooledByTypeController _prizeWidgetsPool;
        /// <summary>
        /// Same length as Prizes; slots past the number of prizes actually shown stay null, and
        /// IndexOfFirstHiden skips them.
        /// </summary>
        private IGachaPrizeWidget[] _prizeWidgets;
        private GachaBoxView _box;
        /// <summary>
        /// Saved only when _music is set, and matched by position with _previousModesClips when the
        /// music resumes.
        /// </summary>
        private IEnumerable<string> _previousMusicClips;
        private IEnumerable<EPlayMode> _previousModesClips;
        /// <summary>
        /// False until the sequence's last callback, so reveal clicks during the animation are
        /// ignored.
        /// </summary>
        private bool _canRevealPrizes;
        /// <summary>
        /// Every particle object taken from _fxPool, both at appearance and at reveal, so that
        /// CleanMenu can return them.
        /// </summary>
        private List<GameObject> _fxUsed;

        #endregion

        #region Overrides

        protected override void ShowMenu()
        {
            PlayGachaMusic();

            // Update prizes model to warehouse
            _gachaSystem.RefreshWarehouses(Prizes);

            _gameplayCamera.Camera.enabled = false;
            _boxCamera.gameObject.SetActive(true);

            // Reset on every show, because a previous opening leaves it true.
            _canRevealPrizes = false;

            Sequence seq = DOTween.Sequence();

            // The box pops out from screen
            GameObject box = _boxPool.Provide(Box);
            if (box != null)
            {
                _box = box.GetComponent<GachaBoxView>();
                if (_box != null)
                {
                    _box.Initialize();
                    _box.transform.localPosition = Vector3.zero;
                    _box.gameObject.SetActive(false);

                    // Drop and open are only queued when the box is valid; otherwise the sequence
                    // goes straight to the prize steps.
                    seq.AppendInterval(_startDelay);
                    seq.AppendCallback(DropBox);

                    // Wait to the box opening
                    seq.AppendInterval(_openBoxDelay);
                    seq.AppendCallback(OpenBox);

                    // Wait to the prizes appearing
                    seq.AppendInterval(_showPrizesDelay);
                }
                else
                {
                    Debug.LogError("Gacha box " + box + " is missing the GachaBoxView component.");
                }
            }

            // Deactivate all prize containers
            foreach (Transform prizeContainer in _prizesContainers)
            {
                prizeContainer.gameObject.SetActive(false);
            }

            // Capacity covers one appear effect plus one idle effect per prize; reveal effects
            // grow the list further.
            _fxUsed = new List<GameObject>(Prizes.Length * 2);
            _prizeWidgets = new IGachaPrizeWidget[Prizes.Length];

            // Counts shown prizes, not Prizes entries: a prize whose widget fails does not advance
            // it, so the next prize reuses the same container and array slot.
            int prizeIndex = 0;
            foreach (GachaPrizeModel prize in Prizes)
            {
                // Find container for this prize
                Transform container = FindContainerForPrize(prizeIndex);
                // Once prizeIndex reaches the container count, this and every later prize is
                // skipped.
                if (container == null)
                {
                    continue;
                }

                container.gameObject.SetActive(true);

                // Create prize widget
                IGachaPrizeWidget prizeView = ShowPrize(prize, container);
                if (prizeView == null)
                {
                    container.gameObject.SetActive(false);
                    continue;
                }
                prizeView.GameObject.SetActive(false);

                _prizeWidgets[prizeIndex] = prizeView;

                prizeIndex++;

                // Show every prize with a delay
                float pitch = 1 + _prizeAppearsPitch * prizeIndex;
                // prizeView, container and pitch are locals of this iteration, so each queued
                // callback acts on its own prize.
                seq.AppendCallback(() =>
                {
                    prizeView.GameObject.SetActive(true);

                    // Play idle particles
                    ParticleSystem idleFx = _fxPool.Provide("ShowElement").GetComponent<ParticleSystem>();
                    idleFx.transform.SetParent(container);
                    idleFx.transform.localPosition = Vector3.zero;
                    idleFx.Play();
                    _fxUsed.Add(idleFx.gameObject);

                    // Play rarity fx
                    switch (prizeView.Rarity)
                    {
                        case ERarity.Epic:
                        case ERarity.Legendary:
                        case ERarity.Undead:

                            idleFx = _fxPool.Provide(prizeView.Rarity.ToString() + "Idle").GetComponent<ParticleSystem>();
                            idleFx.transform.SetParent(container);
                            idleFx.transform.localPosition = Vector3.zero;
                            idleFx.Play();
                            _fxUsed.Add(idleFx.gameObject);

                            break;
                    }

                    un.Play(_prizeAppearsSound, pitch);

                });

                // Wait all prizes to show
                seq.AppendInterval(_betweenPrizesDelay);

                // Analytics
                SendPrizeReceivedAnalytic(prize);
            }

            // This opening is fully transitioned, allow to reveal prizes
            seq.AppendCallback(() =>
            {
                _canRevealPrizes = true;
            });

            seq.Play();

            // Warning! Should be deactivate while the prizes content are not revealed
            _exitButton.gameObject.SetActive(false);
        }

        protected override void HideMenu()
        {
            _gameplayCamera.Camera.enabled = true;
            _boxCamera.gameObject.SetActive(false);

            // OnFinishAction runs before Clean; CleanMenu sets it to null.
            ResumenPreviousMusic();

            OnFinishAction?.Invoke();

            Clean();
        }

        protected override void InitializeMenu()
        {
            // Pools are initialized here, before ShowMenu provides boxes, widgets and effects from
            // them.
            _prizeWidgetsPool = GetComponent<PooledByTypeController>();
            _boxPool.Initialize();
            _fxPool.Initialize();

            _exitButton.onClick.AddListener(OnCloseButtonClick);
            _backgroundButton.onClick.AddListener(OnBackgroundClicked);
            // The listeners and subscription added here are removed in CleanMenu.
            _messageBus.Subscribe<GachaPrizeWidgetCardClickedEvent>(OnGachaPrizeCardClickedEvent);
        }

        protected override void CleanMenu()
        {
            OnFinishAction = null;

            _exitButton.onClick.RemoveListener(OnCloseButtonClick);
            _backgroundButton.onClick.RemoveListener(OnBackgroundClicked);

            foreach (IGachaPrizeWidget prizeWidget in _prizeWidgets)
            {
                _prizeWidgetsPool.FreeView(prizeWidget);
            }

            foreach (GameObject item in _fxUsed)
            {
                _fxPool.Free(item);
            }

            if (_box != null)
            {
                _boxPool.Free(_box.gameObject);
            }

            _messageBus.UnSubscribe<GachaPrizeWidgetCardClickedEvent>(OnGachaPrizeCardClickedEvent);
        }

        public override void OnCloseButtonClick()
        {
            // Closing is refused while any shown prize is still hidden, the same test RevealPrize
            // uses to show the exit button.
            int prizeIndex = IndexOfFirstHiden();
            if (prizeIndex != -1)
                return;

            Hide();
        }

        #endregion


        #region Music

        private void PlayGachaMusic()
        {
            if (string.IsNullOrEmpty(_music))
            {
                return;
            }

            // Save the previous music
            _previousMusicClips = un.GetSoundsPlaying(ECategory.Music);
            _previousModesClips = un.GetModeSoundsPlaying(ECategory.Music);

            // Stop it
            un.Stop(AudioSystem.ECategory.Music);

            // Play the gacha music
            un.Play(_music, AudioSystem.ECategory.Music, 1, EPlayMode.Loop);
        }

        private void ResumenPreviousMusic()
        {
            // Uses the same guard as PlayGachaMusic, so nothing is stopped or replayed when no
            // gacha music was started.
            if (string.IsNullOrEmpty(_music))
            {
                return;
            }

            // Stop gacha music
            un.Stop(AudioSystem.ECategory.Music);

            // Play the clips
            IEnumerator<EPlayMode> modes = _previousModesClips.GetEnumerator();
            foreach (string clip in _previousMusicClips)
            {
                EPlayMode mode = modes.MoveNext() ? modes.Current : default(EPlayMode);
                un.Play(clip, AudioSystem.ECategory.Music, 1, mode);
            }
        }

        #endregion

        #region Box

        private void DropBox()
        {
            // The box callbacks check _box because the sequence still runs when the box is missing
            // or lacks GachaBoxView.
            if (_box == null)
            {
                return;
            }

            _box.gameObject.SetActive(true);
            _box.Drop();
        }

        private void OpenBox()
        {
            if (_box == null)
            {
                return;
            }

            _box.Open();
        }

        private void ShakeBox()
        {
            // Called from RevealPrize on every reveal.
            if (_box == null)
            {
                return;
            }

            _box.Shake();
        }

        #endregion

        #region Prizes

        // Creates the prize and shows it
        private IGachaPrizeWidget ShowPrize(GachaPrizeModel prize, Transform container)
        {
            // The enum name of the prize type is the widget pool key; a type with no matching
            // widget yields null, and the caller skips that prize.
            string widget = prize.Type.ToString();

            IGachaPrizeWidget prizeWidget = _prizeWidgetsPool.Show(widget, prize) as IGachaPrizeWidget;
            if (prizeWidget == null)
            {
                // Ignore
                return null;
            }

            container.gameObject.SetActive(true);
            prizeWidget.GameObject.transform.SetParent(container);
            prizeWidget.GameObject.transform.localPosition = Vector3.zero;

            return prizeWidget;
        }

        private Transform FindContainerForPrize(int index)
        {
            if (index < 0)
            {
                return null;
            }

            if (index >= _prizesContainers.Length)
            {
                return null;
            }

            return _prizesContainers[index];
        }

        private void RevealPrize(int prizeIndex)
        {
            // Out-of-range indices return with no effect, including the -1 that IndexOfFirstHiden
            // gives when nothing is hidden.
            if (prizeIndex < 0)
                return;
            if (prizeIndex >= _prizeWidgets.Length)
                return;

            IGachaPrizeWidget prize = _prizeWidgets[prizeIndex];

            // Set the prize as revealed
            prize.Reveal();

            // Shake the box
            ShakeBox();

            // Play reveal scope fx
            GameObject revealFx = _fxPool.Provide(prize.Rarity.ToString() + "Reveal");
            if (revealFx != null)
            {
                ParticleSystem fx = revealFx.GetComponent<ParticleSystem>();
                fx.transform.SetParent(prize.GameObject.transform.parent);
                fx.transform.localPosition = Vector3.zero;
                fx.Play();
                _fxUsed.Add(revealFx);
            }

            switch (prize.Rarity)
            {
                case ERarity.Common:
                case ERarity.Rare:
                case ERarity.Premium:
                    // Play rarity idle fx
                    GameObject idleFx = _fxPool.Provide(prize.Rarity.ToString() + "Idle");
                    if (idleFx != null)
                    {
                        ParticleSystem fx = idleFx.GetComponent<ParticleSystem>();
                        fx.transform.SetParent(prize.GameObject.transform.parent);
                        fx.transform.SetAsFirstSibling();
                        fx.transform.localPosition = Vector3.zero;
                        fx.Play();
                        _fxUsed.Add(idleFx);
                    }
                    break;
            }

            // Play sound
            un.Play("Reveal" + prize.Rarity.ToString());
            

            // Checked after this reveal, so the exit button appears on the same click that reveals
            // the last prize.
            int hidePrize = IndexOfFirstHiden();
            if (hidePrize == -1)
            {
                // Allow close button
                _exitButton.gameObject.SetActive(true);
            }
        }

        private bool IsRevealed(int prizeIndex)
        {
            if (prizeIndex < 0)
                return false;
            if (prizeIndex >= _prizeWidgets.Length)
                return false;

            IGachaPrizeWidget prize = _prizeWidgets[prizeIndex];

            return prize.IsRevealed;
        }

        private int IndexOf(IGachaPrizeWidget prizeWidget)
        {
            // Compares by reference; returns -1 when the widget does not belong to this opening.
            for (int i = 0; i < _prizeWidgets.Length; i++)
            {
                if (_prizeWidgets[i] == prizeWidget)
                {
                    return i;
                }
            }

            return -1;
        }

        private int IndexOfFirstHiden()
        {
            // Returns the lowest index whose widget is not yet revealed, skipping null slots;
            // returns -1 when all are revealed.
            for (int i = 0; i < _prizeWidgets.Length; i++)
            {
                IGachaPrizeWidget prize = _prizeWidgets[i];

                if (prize == null)
                {
                    continue;
                }
                if (!prize.IsRevealed)
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion

        #region Events Handler

        /// <summary>
        /// Each click reveals at most one prize.
        /// </summary>
        private void OnGachaPrizeCardClickedEvent(IMessageBusEvent eventData)
        {
            GachaPrizeWidgetCardClickedEvent cardEvent =
                eventData as GachaPrizeWidgetCardClickedEvent;
            if (cardEvent == null)
            {
                return;
            }

            // Check if receive clicks
            if (!_canRevealPrizes)
                return;

            int prizeIndex = IndexOf(cardEvent.Widget);
            if (prizeIndex == -1)
            {
                // Not found
                return;
            }

            // Check if already is revealed
            if (IsRevealed(prizeIndex))
            {
                // Find another
                prizeIndex = IndexOfFirstHiden();
            }

            RevealPrize(prizeIndex);
        }

        private void OnBackgroundClicked()
        {
            // Check if receive clicks
            if (!_canRevealPrizes)
                return;

            // A background click reveals prizes in order, lowest hidden index first.
            int prizeIndex = IndexOfFirstHiden();

            if (prizeIndex == -1)
                return;

            RevealPrize(prizeIndex);
        }

        #endregion

        #region Analytics

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        private void SendPrizeReceivedAnalytic(GachaPrizeModel prize)
        {
            // Dispatches on the concrete prize type; a prize of none of the three types sends
            // nothing.
            ResourceGachaPrizeModel resourcePrize = prize as ResourceGachaPrizeModel;
            ItemGachaPrizeModel itemPrize = prize as ItemGachaPrizeModel;
            CharacterGachaPrizeModel characterPrize = prize as CharacterGachaPrizeModel;

            if (resourcePrize != null)
            {
                SendResourcePrizeAnalytic(resourcePrize);
            }
            else if (itemPrize != null)
            {
                SendItemPrizeAnalytic(itemPrize);
            }
            else if (characterPrize != null)
            {
                SendCharacterPrizeAnalytic(characterPrize);
            }
        }

        private void SendResourcePrizeAnalytic(ResourceGachaPrizeModel prize)
        {
            ResourceEvent resourceEvent =
                new ResourceEvent(ResourceEvent.EType.Input,
                    Context, GachaId, prize.AmountDelta,
                    prize.ResourceId);

            _analyticsProvider.SendEvent(resourceEvent);
        }

        private void SendItemPrizeAnalytic(ItemGachaPrizeModel prize)
        {

        }

        private void SendCharacterPrizeAnalytic(CharacterGachaPrizeModel prize)
        {

        }

        #endregion


    }
}
