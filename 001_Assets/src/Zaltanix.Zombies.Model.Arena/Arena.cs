using System.Collections.Generic;

namespace Zaltanix.Zombies.Model.Arena
{
    public class Arena : Zaltanix.Core.Game.Arenas.Arena
    {
        public Arena(ArenaStaticModel template) : base(template)
        {
            Rewards = new List<ArenaReward>();
            if (template.rewards != null)
            {
                foreach (string rewardId in template.rewards)
                {
                    Rewards.Add(new ArenaReward(template.id + "_" + rewardId, rewardId));
                }
            }
        }

        public new ArenaStaticModel Template
        {
            get { return (ArenaStaticModel) base.Template; }
        }

        public List<ArenaReward> Rewards { get; private set; }

        public int MinElo
        {
            get { return Template.min_elo; }
        }

        public int MaxElo
        {
            get { return Template.max_elo; }
        }

        public string Pin
        {
            get { return Template.pin; }
        }

        public string FeaturedImage
        {
            get { return Template.featured_image; }
        }

        public int MaxProgress
        {
            get { return Template.max_progress; }
        }

        public bool IsTutorial
        {
            get { return Template.max_progress > 0; }
        }
    }
}
