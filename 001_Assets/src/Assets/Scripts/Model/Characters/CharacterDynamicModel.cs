/*
 * Extends the core character dynamic data with the id of the character's assigned room.
 */
namespace Zaltanix.Zombies.Model.Characters
{
    public class CharacterDynamicModel : zaltanix.core.model.character.CharacterDynamicModel
    {
        public string assigned_room_id;
    }
}
