using UnityEngine;

namespace zaltanix.core.game.chat
{
    public class ChatSettings : ScriptableObject
    {
        public string AppId = "zombies-chat";
        public string AppVersion = "1.0";
        public int MaxMessageLength = 140;
        public int HistoryLength = 50;
        public string ClanChannelSuffix = "clan_";
    }
}
