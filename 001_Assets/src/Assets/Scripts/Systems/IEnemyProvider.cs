using System;
using Zaltanix.Zombies.Model.Enemies;

namespace Zaltanix.Zombies.Systems
{
    public interface IEnemyProvider
    {
        void Provide(Action<Enemy> successAction, Action failureAction);
        void RegisterBattleWith(Enemy enemy);
    }
}
