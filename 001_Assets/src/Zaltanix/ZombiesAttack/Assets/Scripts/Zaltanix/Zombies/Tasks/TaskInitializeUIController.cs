/*
 * Waits until the UI controller reports that every menu is loaded, then initialises it and
 * completes the task.
 */
using System.Collections;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.UI;

namespace Zaltanix.Zombies.Tasks {

	public class TaskInitializeUIController : Task {

		#region Fields

		[Inject]
		UIController _uiController;

		#endregion

		protected override void DoStart() {
			StartCoroutine(StartLoad());
		}

		private IEnumerator StartLoad() {
			// LoadAllMenus is requested again once per second until loading is done. If menus are
			// already loaded, Initialize and Complete run straight away, inside DoStart.
			while (!_uiController.AreAllMenusLoaded()) {
				_uiController.LoadAllMenus();
				yield return new WaitForSeconds(1.0f);
			}
			_uiController.Initialize();
			Complete();
		}

	}

}
