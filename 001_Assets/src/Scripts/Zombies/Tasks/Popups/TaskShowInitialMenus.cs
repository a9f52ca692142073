/*
 * Initializes and shows each menu named in the serialized menuNames list, skipping names the
 * provider cannot resolve. When the previous state was HordeEvent, nothing is shown.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using Zenject;
using zaltanix.ui;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowInitialMenus : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private string[] menuNames;

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private StatesController _statesController;

        protected override void DoStart()
        {
            if (_statesController.PreviousStateId == "HordeEvent")
            {
                Complete();
                return;
            }

            foreach (string menuName in menuNames)
            {
                Menu menu = _menuProvider.GetMenuNow<Menu>(menuName);
                if (menu == null)
                {
                    continue;
                }

                // Initialize runs before Show for each menu, and an empty list shows nothing and
                // just completes.
                menu.Initialize();
                menu.Show(false);
            }

            Complete();
        }
    }
}
