/*
 * Abstract base for DoozyUI-backed menus. Show and Hide wrap the subclass hooks ShowMenu and
 * HideMenu with sound, menu stacking on the UIController, the Doozy show or hide by element name,
 * and subscription through SubscribeInternal and UnsubscribeInternal. The IsVisible flag makes
 * repeated Show or Hide calls return early. InitializeInternal reads the Doozy element name and
 * injects dependencies before InitializeMenu, and CleanInternal forwards to CleanMenu.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Systems.Analytics;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Utils.Analytics;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    [RequireComponent(typeof(DoozyUI.UIElement))]
    public abstract class Menu : UIElement, IReactiveSubscriber
    {
        public UIController.EState State;

        [Inject] protected AudioSystem un;
        [Inject] protected UIController uo;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private IAssertionSystem _assertion;

        protected AudioSystem Audio => un;
        protected AudioSystem _audioSystem => un;
        protected UIController MenuNavigator => uo;
        protected UIController _uiController => uo;

        /// <summary>
        /// When set, showing the menu outside its own State pushes it onto the controller's stack,
        /// and hiding it in that state pops it. Subclasses may override NeedToBeStacked.
        /// </summary>
        [SerializeField] private bool _needToBeStacked;
        
        protected abstract void ShowMenu();
        protected abstract void HideMenu();
        protected abstract void InitializeMenu();
        protected abstract void CleanMenu();

        public bool playSoundOnOpen = false;

        [Header("Setup")]
        [SerializeField] private bool _hideOnDisable = true;
        public bool playSoundOnClose = true;
        [SerializeField] private bool _cleanOnHide;

        private DoozyUI.UIElement _doozyElement;
        private bool _isTerminated;
       
        protected virtual bool NeedToBeStacked => _needToBeStacked;

        public string ElementName { get; protected set; }
        public bool IsVisible { get; protected set; }

        #region Mono Methods

        /// <summary>
        /// Disabling a visible menu either runs a full instant Hide or, with _hideOnDisable off,
        /// only unsubscribes and cleans. After application quit has begun it does nothing.
        /// </summary>
        private void OnDisable()
        {
            if (!_isTerminated && IsVisible)
            {
                if (_hideOnDisable)
                    Hide(true);
                else
                {
                    Unsubscribe();
                    Clean();
                }
                IsVisible = false;
            }
        }

        /// <summary>
        /// Marks shutdown so that the OnDisable calls which follow skip hiding.
        /// </summary>
        private void OnApplicationQuit()
        {
            _isTerminated = true;
        }
        
        #endregion
        
        public virtual void Show(bool instant = false)
        {
            if (IsVisible)
                return;
            
            // Initialize runs before the injected services are used below.
            Initialize();

            if (playSoundOnOpen)
                un.Play("UI-MenuOpen");

            // The menu is stacked only when both assertion calls return true, stacking is needed,
            // the controller is not already in this menu's State, and the guided tutorial is
            // finished.
            if (_assertion.IsNotEqual(null, uo, "Trying to show menu when UI Controller is null.") &&
                _assertion.IsNotEqual(null, _tutorialSystem, "Trying to show menu when TutorialSystem is null") &&
                NeedToBeStacked && uo.CurrentState != State && _tutorialSystem.IsTutorialGuidedFinished)
            {
                uo.StackMenu(this);
            }

            // ElementName must already have been read in InitializeInternal for Doozy to find this
            // element.
            DoozyUI.UIManager.ShowUiElement(ElementName, instant);
            ShowMenu();
            Subscribe();
            
            IsVisible = true;
        }
        
        public virtual void BindModel(IModel model)
        {

        }

        public virtual void Hide(bool instant = false)
        {
            // Returns without doing anything while the injected services are missing.
            if (un == null || _assertion == null)
                return;
            
            if (!IsVisible)
                return;

            if (playSoundOnClose)
                un.Play("UI-MenuClose");

            // Pops only when the controller's target state is this menu's State, mirroring the
            // push in Show.
            if (_assertion.IsNotEqual(null, uo, "Trying to hide menu when UI Controller is null.") &&
                _assertion.IsNotEqual(null, _tutorialSystem, "Trying to hide menu when TutorialSystem is null") &&
                NeedToBeStacked && uo.TargetState == State && _tutorialSystem.IsTutorialGuidedFinished)
            {
                uo.PopMenu();
            }

            // The subclass hook runs while the menu is still subscribed. Clean follows only when
            // _cleanOnHide is set.
            HideMenu();
            Unsubscribe();
            if (_cleanOnHide)
                Clean();
            
            DoozyUI.UIManager.HideUiElement(ElementName, instant, true);
            IsVisible = false;
            
        }

        protected sealed override void InitializeInternal()
        {
            _doozyElement = GetComponent<DoozyUI.UIElement>();
            ElementName = _doozyElement.elementName;

            // Fields are injected before InitializeMenu, so subclass initialization can use them.
            Utils.Injection.InjectionSystem.Zenject.Inject(this);
            InitializeMenu();
        }

        protected sealed override void CleanInternal()
        {
            CleanMenu();
        }

        protected virtual void SubscribeInternal() {}

        protected virtual void UnsubscribeInternal() {}

        /// <summary>
        /// Guards Subscribe and Unsubscribe so that repeated calls run each internal hook only once
        /// per change of state.
        /// </summary>
        public bool IsSubscribed { get; private set; }

        public void Subscribe()
        {
            if (IsSubscribed)
                return;
            SubscribeInternal();
            IsSubscribed = true;
        }

        public void Unsubscribe()
        {
            if (!IsSubscribed)
                return;
            UnsubscribeInternal();
            IsSubscribed = false;
        }
        
        public virtual void OnCloseButtonClick()
        {
            uo.GoBack();
        }
    }
}
