/*
 * Production variant whose production step calls the room system's combined production for this
 * room instead of the regular one.
 */
namespace Zaltanix.Zombies.Utils.Behaviours.Rooms
{
    public class ResourcesCombinedProduction : ResourcesProduction 
    {
        #region PRIVATE METHODS

        protected override void ProduceResourcesLogic()
        {
            roomSystem.ProduceResourcesCombined(view.Model.Id);
        }

        #endregion
    }
}
