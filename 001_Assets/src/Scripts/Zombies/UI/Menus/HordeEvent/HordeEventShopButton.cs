/*
 * Main-menu button that advertises a horde event and shows its remaining time. InitializeWidget
 * hides the button unless the guided tutorial is done and the bound event is unfinished, visible
 * at the player's level and already advised. When those checks pass, it subscribes to the server's
 * per-second event, and each tick runs Refresh. Refresh toggles visibility as the event starts or
 * stops and rewrites the countdown. CleanWidget removes that subscription and hides the button.
 */
using Zaltanix.Core.Game.Tutorial;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventShopButton : Widget
    {
        [SerializeField] private TextMeshProUGUI _remainingTime;
        
        [Inject] private IMessageBus _messageBus;
        [Inject] private HordeEventSystem _hordeEventSystem;
        [Inject] private UIController _uiController;
        [Inject] private TutorialSystem _tutorialSystem;

        /// <summary>
        /// Mirrors the GameObject's active state as last set by Enable or Disable.
        /// </summary>
        private bool _enabled;

        private HordeEventModel _hordeEvent;
        
        #region Override Methods
        
        protected override void CleanWidget()
        {
            _messageBus.UnSubscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
            Disable();
        }

        protected override void InitializeWidget()
        {
            
            if (!_tutorialSystem.IsTutorialGuidedFinished || _hordeEvent == null || _hordeEventSystem.IsEventFinished(_hordeEvent) ||
                !_hordeEventSystem.HasEnoughtLevelToSeeTheEvent(_hordeEvent) || !_hordeEventSystem.HasEventBeenAdvised(_hordeEvent))
            {
                gameObject.SetActive(false);
                Clean();
                return;
            }

            // Only a running event turns the button on here. The countdown text and the tick
            // subscription are set up either way.
            if (_hordeEventSystem.IsEventRunning(_hordeEvent))
                Enable();
            
            _remainingTime.text = _hordeEventSystem.CalculateTimeToFinish(_hordeEvent).ToReadableTime();
            _messageBus.Subscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }
        
        #endregion
        
        public void SetEvent(HordeEventModel hordeEvent)
        {
            _hordeEvent = hordeEvent;
        }
        
        public void OnButtonClicked()
        {
            _uiController.TransitionTo(UIController.EState.HordeEventOfferMenu);
        }

        public void OnSecondElapsed(IMessageBusEvent eventData)
        {
            Refresh();
        }

        public void Refresh()
        {
            if (_hordeEvent == null)
            {
                Clean();
                return;
            }

            // Disable only deactivates the GameObject and leaves the message bus subscription in
            // place. Ticks therefore keep arriving and can turn the button back on once the event
            // runs.
            if (_enabled)
            {
                if (!_hordeEventSystem.IsEventRunning(_hordeEvent))
                {
                    Disable();
                    // Once the event stops, the button switches to the first entry of
                    // AvailableEvents, if there is one. With none available, it keeps the stopped
                    // event.
                    foreach (var hordeEvent in _hordeEventSystem.AvailableEvents)
                    {
                        SetEvent(hordeEvent);
                        break;
                    }
                        
                }
            }
            else
            {
                if (_hordeEventSystem.IsEventRunning(_hordeEvent))
                    Enable();
            }
            
            // The countdown uses whichever event is held after any switch above.
            _remainingTime.text = _hordeEventSystem.CalculateTimeToFinish(_hordeEvent).ToReadableTime();
        }

        public void Enable()
        {
            gameObject.SetActive(true);
            _enabled = true;
        }
        
        public void Disable()
        {
            gameObject.SetActive(false);
            _enabled = false;
        }
    }
}
