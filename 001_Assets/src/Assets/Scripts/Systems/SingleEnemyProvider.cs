/*
 * Supplies an enemy built from a configured id with fixed level 1, elo 0 and nickname. It reports
 * failure only when no settings were injected.
 */
using System;
using Zaltanix.Zombies.Controllers.Matchmaking;
using Zaltanix.Zombies.Model.Enemies;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Systems
{
    public class SingleEnemyProvider : IEnemyProvider
    {
        [Serializable]
        public class Settings
        {
            public string enemyId;
        }
        
        [Inject]
        private Settings _settings;

        [Inject]
        private Enemy.Factory _enemyFactory;

        public void Provide(Action<Enemy> successAction, Action failureAction)
        {
            // Without settings there is no id to build from, so only the failure callback runs.
            if (_settings == null)
            {
                failureAction();
                return;
            }

            var enemyDynamicModel = new EnemyDynamicModel
            {
                id_user = _settings.enemyId,
                elo = 0,
                level = 1,
                nick = "TEST_BUDDY",
            };

            // The factory turns the dynamic model into an Enemy that is handed straight to
            // successAction; both outcomes are reported synchronously, before Provide returns.
            var enemyModel = _enemyFactory.Create(enemyDynamicModel);
            successAction(enemyModel);
        }

        public void RegisterBattleWith(Enemy enemy)
        {
        }
    }
}
