/*
 * Server call for the AttackEnemy matchmaking command. It sends the session and an enemy id, and
 * exposes the plunderables and the Elo values for victory and defeat read back as JSON.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Zenject;

using Zaltanix.Game;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;

namespace Zaltanix.Zombies.Calls.BattleService.Calls
{
    public class CallAttackEnemy : CallBase
    {
        [Inject]
        public CoreServerSettings serverSettings;

        [Inject(Id = "rival")]
        public GameDynamicModel dynamicData;

        [Inject(Id = "localplayer")]
        public UserModel player;

        [Inject(Id = "rival")]
        public UserModel rival;

        [JsonProperty]
        public Dictionary<string, int> plunderables { get; private set; }

        [JsonProperty]
        public int eloOnVictory { get; private set; }

        [JsonProperty]
        public int eloOnDefeat { get; private set; }

        /// <summary>
        /// Write-only: assigning it only adds the enemyId request parameter and stores nothing on
        /// the object.
        /// </summary>
        [JsonIgnore]
        public string EnemyId
        {
            set { AddParameter("enemyId", value); }
        }

        /// <summary>
        /// Runs after Zenject fills the injected fields, so serverSettings is already set here.
        /// </summary>
        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Matchmaking/AttackEnemy";
        }
    }
}
