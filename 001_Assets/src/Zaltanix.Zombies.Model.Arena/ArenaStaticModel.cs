namespace Zaltanix.Zombies.Model.Arena
{
    public class ArenaStaticModel : Zaltanix.Core.Game.Arenas.ArenaStaticModel
    {
        public int min_elo;
        public int max_elo;
        public string pin;
        public string featured_image;
        public string[] rewards;
        public int max_progress;
    }
}
