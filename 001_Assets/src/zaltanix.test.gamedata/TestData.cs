using System;
using zaltanix.corebase;

namespace zaltanix.test.gamedata
{
    [Serializable]
    public class TestData
    {
        public IGameStaticModel gameData;
    }
}
