using System.Collections.Generic;
using zaltanix.core.model.character;
using Zenject;

namespace zaltanix.corebase
{
    public class Player
    {
        public readonly List<Character> OwnedCharacters = new List<Character>();

        [Inject]
        public Player()
        {
        }

        public Player(PlayerDynamicModel data)
        {
            Init(data);
        }

        public PlayerDynamicModel Data { get; private set; }

        public void Init(PlayerDynamicModel data)
        {
            Data = data;
            OwnedCharacters.Clear();
        }
    }
}
