#pragma warning disable 0649
namespace Zaltanix.Zombies.Model.Rooms
{
	public class RoomDynamicModel
    {
        public string id;
        public string templateId;
        public string building_id;
        public int x;
        public int y;
        public int level;
        public string[] fighters;
        public string[] workers;
        public int[] b_improvements_built;
        public string[] improvements;
        public string main_improvement;

        public int b_is_placed;

        public RoomDynamicModel()
        {
            
        }

        public RoomDynamicModel(RoomDynamicModel rdm)
		{
            Populate(rdm);
        }

        /// <summary>
        /// Copies every field from rdm onto this object. Arrays are assigned by reference, so the
        /// copy and rdm share the same fighters, workers and improvement arrays, and an element
        /// changed in one shows in the other. A null rdm throws.
        /// </summary>
        public void Populate(RoomDynamicModel rdm)
		{
            this.id = rdm.id;
            this.x = rdm.x;
            this.y = rdm.y;
            this.templateId = rdm.templateId;
            this.building_id = rdm.building_id;
            this.level = rdm.level;
            this.fighters = rdm.fighters;
            this.workers = rdm.workers;
            this.b_improvements_built = rdm.b_improvements_built;
            this.improvements = rdm.improvements;
            this.main_improvement = rdm.main_improvement;
            this.b_is_placed = rdm.b_is_placed;

        }
    }
}
