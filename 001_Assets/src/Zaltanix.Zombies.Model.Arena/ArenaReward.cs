using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Model.Arena
{
    public class ArenaReward : IModel
    {
        public ArenaReward(string id, string rewardId)
        {
            Id = id;
            RewardId = rewardId;
        }

        public string Id { get; private set; }

        public string RewardId { get; private set; }
    }
}
