using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Zaltanix.Zombies.Host
{
    // The behaviour-tree assets of the game's prefabs: the shared variables their AI controllers read and the tasks they run.
    public static class Trees
    {
        private static ExternalBehaviorTree _entityTree;

        public static ExternalBehaviorTree EntityTree
        {
            get
            {
                if (_entityTree == null)
                {
                    _entityTree = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
                    foreach (string name in new[] {"AttackEnabled", "Attacking", "EnableAttackLoop", "PreAttacking", "MustAttack", "MustPatrol", "DebugEnabled", "HasReachedSkillTargetRoom", "IsSkillActive", "IsSkillWaitingForTarget"})
                    {
                        _entityTree.VariableTypes[name] = typeof(SharedBool);
                    }
                    foreach (string name in new[] {"AttackRange", "AttackTimer", "TimePerAttack", "PatrolWaitingTime"})
                    {
                        _entityTree.VariableTypes[name] = typeof(SharedFloat);
                    }
                    _entityTree.VariableTypes["TargeteableEntity"] = typeof(SharedAIEntityController);
                    _entityTree.VariableTypes["PatrolPath"] = typeof(SharedPath);
                    _entityTree.VariableTypes["TargetGameObject"] = typeof(SharedGameObject);
                }
                return _entityTree;
            }
        }
    }
}
