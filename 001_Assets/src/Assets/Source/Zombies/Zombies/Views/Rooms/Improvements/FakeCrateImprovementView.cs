/*
 * Shows a fake crate improvement through several child objects that are switched on and off as it
 * becomes a decoy or is destroyed.
 */
using Zaltanix.Zombies.Model.Rooms.Improvements;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
	public class FakeCrateImprovementView : RoomImprovementView
	{
		public GameObject DecoyCrateObj;
		public GameObject FakeCrateObj;
		public GameObject FakeCrateRubbishObj;
		public GameObject CrazyClownObj;

		protected override void Show(RoomImprovement model)
		{
			if (!(model is FakeCrateImprovement))
			{
				return;
			}
			
			base.Show(model);

			// Starts in the plain fake crate look, with the decoy, clown and rubbish objects
			// hidden.
			DecoyCrateObj.SetActive(false);
			FakeCrateObj.SetActive(true);
			CrazyClownObj.SetActive(false);
			FakeCrateRubbishObj.SetActive(false);
		}

		public void SetAsDecoy()
		{
			Debug.Log($"Setting fake warehouse {roomView.Model.Id} as decoy!");
			DecoyCrateObj.SetActive(true);
			FakeCrateObj.SetActive(false);
		}

		public override void OnReceiveDamage(Transform source)
		{
			// Copies the health component's value into the model without calling the base damage
			// handler.
			Model.HealthPoints = Health.HealthPoints;
		}

		public override void Kill()
		{
			DecoyCrateObj.SetActive(false);
			FakeCrateRubbishObj.SetActive(true);
			CrazyClownObj.SetActive(true);
			DisableCollisions();

			StatusEffect.CancelAllStatus();
		}
	}
}
