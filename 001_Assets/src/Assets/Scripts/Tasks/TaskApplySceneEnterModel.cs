/*
 * Applies the data a scene was entered with, then completes in the same frame. It resets the state
 * controller, takes or creates the SceneEnterModel bound in the project container, and moves to
 * the model's state. When the state is "Management" it also switches the UI to the requested menu,
 * and it shows an accept-only popup for any message. The model is cleared afterwards, so each
 * request is applied once.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Scenes;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using zaltanix.taskmanager;
using zaltanix.ui;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskApplySceneEnterModel : Task
    {
        [Inject]
        private DiContainer _zenject;

        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private UIController _uiController;

        [Inject]
        private StatesController _statesController;
        
        protected override void DoStart()
        {
            // The old state is cleared before the transition, so the new state starts fresh.
            _statesController.ClearState();

            SceneEnterModel sceneEnterModel;
            var bindTo = ProjectContext.Instance.Container;
            // The binding is looked for in the project-wide container. When none exists, an empty
            // model is bound there so later scenes find the same instance.
            if (bindTo.HasBinding<SceneEnterModel>())
            {
                sceneEnterModel = _zenject.Resolve<SceneEnterModel>();
            }
            else
            {
                sceneEnterModel = new SceneEnterModel();
                bindTo.Bind<SceneEnterModel>().FromInstance(sceneEnterModel);
            }
            
            _statesController.TransitionTo(sceneEnterModel.state);

            // Management is the UI's default, so the UI is moved only when another menu was asked
            // for within the Management state.
            if (sceneEnterModel.state == "Management" && sceneEnterModel.mainMenuState != UIController.EState.Management)
            {
                _uiController.TransitionTo(sceneEnterModel.mainMenuState);
            }
            
            // ShowMessage if needed
            if (!string.IsNullOrEmpty(sceneEnterModel.message))
            {
                // The popup is shown only when a message is present; passing a null accept
                // callback and disabling cancel leaves a single button that simply closes it.
                var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
                confirmationPopup.Initialize();
                confirmationPopup.SetLocalPosition(Vector3.zero);
                //No cancel - only accept
                confirmationPopup.SetAcceptCallback(null);
                confirmationPopup.SetDescription(sceneEnterModel.message);
                confirmationPopup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
                confirmationPopup.DisableCancelButton();
                confirmationPopup.Show();
            }

            // Clearing after use stops the same state, menu or message from being applied on the
            // next scene entry.
            sceneEnterModel.Clear();

            Complete();
        }
    }
}
