/*
 * Serialized chapter data: id, level ids and a `show` flag.
 */
namespace Zaltanix.Zombies.Model.PvE
{
    public class ChapterStaticModel
    {
        public string id;
        public string[] levels;
        public bool show;
    }
}
