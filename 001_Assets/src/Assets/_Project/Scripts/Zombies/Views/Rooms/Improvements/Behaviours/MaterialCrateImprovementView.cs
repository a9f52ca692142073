/*
 * Shows a material crate improvement as an intact crate and copies its health into the model as it
 * takes damage. When the crate is killed, it swaps the crate for rubbish, turns off collisions and
 * cancels all status effects. If the battle is not paused at that moment, the room is plundered:
 * it is marked plundered and deselected, two effects play, the gameplay menu is told, and the
 * battle result is updated.
 */
using zaltanix.ui;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
    public class MaterialCrateImprovementView : RoomImprovementView
    {
        [Inject]
        protected MenuProvider _menuProvider;

        [Inject]
        private BattleController _battleController;

        public GameObject CrateObj;
        public GameObject CrateRubbishObj;

        protected override void Show(RoomImprovement model)
        {
            if (!(model is MaterialCrateImprovement))
            {
                return;
            }

            base.Show(model);
            CrateObj.SetActive(true);
            CrateRubbishObj.SetActive(false);
        }

        public override void OnReceiveDamage(Transform source)
        {
            // Copies the Health component's current points into the model; the damage source is
            // not read here.
            Model.HealthPoints = Health.HealthPoints;
        }

        public override void Kill()
        {

            // While the battle is paused, no plunder happens, but the crate still turns to
            // rubbish.
            if (!_battleController.IsBattlePaused())
            {
                DoPlunder();
            }

            CrateObj.SetActive(false);
            CrateRubbishObj.SetActive(true);

            DisableCollisions();

            StatusEffect.CancelAllStatus();
        }

        private void DoPlunder()
        {
            //Remove object
            roomView.Model.hasBeenPlundered = true;
            roomView.Deselect();

            //Play VFX
            fxSystem.Play("FX_DestroyWarehouseMaterials", transform.position);
            fxSystem.Play("FX_SurpriseBox", transform.position);

            _menuProvider.GetMenuNow<GameplayMenu>("UI_GameplayMenu").OnWarehousePlundered(roomView);
            _battleController.UpdateBattleResult();

            // Read after UpdateBattleResult and only logged.
            int materialAmount = _battleController.GetWarehouseMaterialAmount(roomView.Model.Id);
            Debug.Log("Plunder amount: " + materialAmount);
        }
    }
}
