/*
 * Applies stored lightmap data to every PrefabLightmapData object found in the scene, one object
 * per frame, and completes after the last one.
 */
using System.Collections;
using zaltanix.taskmanager;
using Zaltanix.Zombies.Lightmaping;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zaltanix.Zombies.Tasks {

	public class TaskLoadPrefabLightmaps : Task {

		protected override void DoStart() {
			StartCoroutine(ApplyLightmaps());
		}

		protected virtual IEnumerator ApplyLightmaps() {
			PrefabLightmapData[] prefabs = Object.FindObjectsOfType<PrefabLightmapData>();

			foreach (PrefabLightmapData prefab in prefabs) {
				MovableStatic movable = prefab.GetComponent<MovableStatic>();

				if (movable != null) {
					// A prefab whose MovableStatic is not in the Movable state is made movable for
					// Apply and made static again right after. A prefab without that component is
					// applied directly.
					if (movable.State == MovableStatic.EState.Movable) {
						prefab.Apply();
					} else {
						movable.MakeMovable();
						prefab.Apply();
						movable.MakeStatic();
					}
				} else {
					prefab.Apply();
				}

				// Yielding after each prefab spreads the work across frames, so three prefabs take
				// three frames. With none found, Complete runs inside DoStart.
				yield return null;
			}

			Complete();
		}

	}

}
