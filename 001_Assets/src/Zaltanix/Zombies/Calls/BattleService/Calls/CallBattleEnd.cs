/*
 * Server call for the BattleEnd matchmaking command. Its write-only properties turn battle results
 * into request parameters as soon as they are assigned. OnInject adds the session and the command
 * after Zenject injection. battleResponse and eloDelta hold the reply; JsonProperty lets
 * Newtonsoft.Json fill them despite their private setters.
 */
using Newtonsoft.Json;

using Zenject;

using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zaltanix.Game;
using zaltanix.json;
using zaltanix.corebase.user;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Progress;

namespace Zaltanix.Zombies.Calls.BattleService.Calls
{
    public class CallBattleEnd : CallBase
    {
        [Inject(Id = "localplayer")]
        public UserModel player;

        [Inject(Id = "localplayer")]
        public GameDynamicModel dynamicData;

        [Inject]
        public CoreServerSettings serverSettings;

        [Inject]
        IJsonSystem _jsonSystem;

        [JsonIgnore]
        public int Time
        {
            set
            {
                // The int is sent in its string form, so 95 becomes "95".
                AddParameter("time", value.ToString());
            }
        }

        [JsonIgnore]
        public string OpponentId
        {
            set
            {
                AddParameter("rivalId", value);
            }
        }

        [JsonProperty]
        public string RevengeFor
        {
            set
            {
                AddParameter("revengeFor", value);
            }
        }

        [JsonIgnore]
        public string Victory
        {
            set
            {
                AddParameter("victory", value);
            }
        }

        [JsonProperty]
        public string LastBattleToken
        {
            set
            {
                AddParameter("battleToken", value);
            }
        }

        [JsonProperty]
        public PlunderCallData battleResponse { get; private set; }

        [JsonProperty]
        public int eloDelta { get; private set; }

        [JsonIgnore]
        public string[] PlunderedRoomsIds
        {
            // The array is sent as a single JSON string built by the injected JSON system, so
            // _jsonSystem must be injected before this property is set.
            set { AddParameter("warehouses", _jsonSystem.SerializeObject(value)); }
        }

        /// <summary>
        /// Unlike Time, the bool here and the dictionary below are passed to AddParameter as they
        /// are, with no string or JSON conversion in this class.
        /// </summary>
        public bool IsTutorial
        {
            set { AddParameter("tutorial", value); }
        }
        public Progress TutorialProgress
        {
            // A null progress is sent as "none" in place of an id.
            set { AddParameter("progress", value == null ? "none" : value.Id); }
        }

        public Dictionary<string, int> AttackingCharacters
        {
            set { AddParameter("attackingCharacters", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Matchmaking/BattleEnd";
        }
    }
}
