namespace Zaltanix.Core.Game.Arenas
{
    public class ArenaStaticModel
    {
        public string id;
    }
}
