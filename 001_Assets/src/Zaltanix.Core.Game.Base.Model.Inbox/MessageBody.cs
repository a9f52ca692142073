using System.Collections.Generic;
using zaltanix.coreserver.calls.gachas;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class MessageBody
    {
        public GachaPrizesModel[] loot = new GachaPrizesModel[0];
        public Dictionary<string, string> extra = new Dictionary<string, string>();
    }
}
