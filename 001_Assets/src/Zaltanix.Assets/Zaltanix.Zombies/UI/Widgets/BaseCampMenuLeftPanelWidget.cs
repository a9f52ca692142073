/*
 * Left-hand panel of the base camp menu holding a horde event widget and a group of video buttons.
 * Show activates the game object before calling Initialize, and Hide cleans before deactivating
 * it. Refresh rebuilds both parts from the horde event system and the user's level.
 */
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI.Widgets;
using UnityEngine;
using Zenject;

namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets
{
    public class BaseCampMenuLeftPanelWidget : Widget
    {
        [SerializeField] private HordeEventWidget _hordeEventWidget    = null;
        [SerializeField] private GameObject _videoButtonsWidget = null;

        [Inject] private zaltanix.corebase.user.UserController  _userController = null;
        [Inject] private HordeEventSystem _hordeEventSystem = null;
        
        protected override void CleanWidget()
        {
        }

        protected override void InitializeWidget()
        {
            Refresh();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            
            Initialize();
        }

        public void Hide()
        {
            Clean();
            
            gameObject.SetActive(false);
        }

        public void Refresh()
        {
            RefreshHordeEventsWidget();
            RefreshVideoButtonsWidget();
        }

        /// <summary>
        /// The widget is cleaned and deactivated first, then set up only with the first available
        /// event. The break stops after one event. With no events it stays cleaned and inactive.
        /// </summary>
        public void RefreshHordeEventsWidget()
        {
            _hordeEventWidget.Clean();
            _hordeEventWidget.gameObject.SetActive(false);
            
            foreach (var hordeEvent in _hordeEventSystem.AvailableEvents)
            {
                _hordeEventWidget.SetEvent(hordeEvent);
                _hordeEventWidget.Initialize();
                break;
            }
        }

        /// <summary>
        /// Video buttons appear only once the user's current level is above 0; level 0 or lower
        /// hides them.
        /// </summary>
        public void RefreshVideoButtonsWidget()
        {
            if (_userController.GetUserCurrentLevel() > 0)
            {
                _videoButtonsWidget.SetActive(true);
            }
            else
            {
                _videoButtonsWidget.SetActive(false);
            }
        }
    }
}
