/*
 * Serialized level data listing room, character and defense ids.
 */
namespace Zaltanix.Zombies.Model.PvE
{
    public class LevelStaticModel
    {
        public string id;
        public string[] rooms;
        public string[] characters;
        public string[] defenses;
    }
}
