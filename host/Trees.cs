using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.SharedVariables;
using UnityEngine;
using Zaltanix.Zombies.Behaviours.Entities;
using Zaltanix.Zombies.Behaviours.Entities.Characters.Attack;
using Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions;
using Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Conditionals;
using Zaltanix.Assets.Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions;

namespace Zaltanix.Zombies.Host
{
    // The behaviour-tree assets of the game's prefabs: the shared variables their AI controllers read and the tasks they run.
    public static class Trees
    {
        private static ExternalBehaviorTree _entityTree;
        private static ExternalBehaviorTree _characterTree;
        private static ExternalBehaviorTree _skillTree;

        public static ExternalBehaviorTree EntityTree
        {
            get { return _entityTree ?? (_entityTree = NewTree()); }
        }

        // A character's skill: started → it has reached the target room (in range of it, or a rival on sight with no door between, as HasReachedTargetRoom holds; else the attack loop
        // fights on the way there) → perform it (its performer, then executed: the cooldown).
        public static ExternalBehaviorTree SkillTree
        {
            get
            {
                if (_skillTree == null)
                {
                    _skillTree = NewTree();
                    _skillTree.Tasks.AddRange(new Task[] {new CompareSharedBool {variable = new SharedBool {Name = "IsSkillActive"}, compareTo = true},
                        new Selector {Children = {new IsInRangeForSkillConditional(), new HasEnemyOnSightConditional()}}, new PerformSkillAction()});
                }
                return _skillTree;
            }
        }

        // A character's attack loop, given up when it dies: alive → its skill tree if it performs (else attack the nearest enemy on sight, if any) → go on only with a target to attack (that one,
        // or the door in its path its sight gave it) and while its skill's performer lets it → come in range → strike → wait the time per attack → finish and start over.
        public static ExternalBehaviorTree CharacterTree
        {
            get
            {
                if (_characterTree == null)
                {
                    _characterTree = NewTree();
                    _characterTree.Tasks.Add(new Sequence {abortType = AbortType.Self, Children = {new IsEntityAliveConditional(), new Sequence {Children =
                    {
                        new Selector {Children = {new Sequence {Children = SkillTree.Tasks}, new AttackNearestEnemyAction()}}, new CompareSharedBool {variable = new SharedBool {Name = "MustAttack"}, compareTo = true},
                        new CanAttackConditional {_aiEntityController = new SharedAIEntityController {Name = "OwnerEntity"}}, new PreAttackCheckAction(), new AttackEntityAction(),
                        new Wait {waitTime = new SharedFloat {Name = "TimePerAttack"}}, new FinishAttackAction()
                    }}}});
                }
                return _characterTree;
            }
        }

        private static ExternalBehaviorTree NewTree()
        {
            ExternalBehaviorTree tree = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
            foreach (string name in new[] {"AttackEnabled", "Attacking", "EnableAttackLoop", "PreAttacking", "MustAttack", "MustPatrol", "DebugEnabled", "HasReachedSkillTargetRoom", "IsSkillActive", "IsSkillWaitingForTarget"})
            {
                tree.VariableTypes[name] = typeof(SharedBool);
            }
            foreach (string name in new[] {"AttackRange", "AttackTimer", "TimePerAttack", "PatrolWaitingTime"})
            {
                tree.VariableTypes[name] = typeof(SharedFloat);
            }
            tree.VariableTypes["TargeteableEntity"] = typeof(SharedAIEntityController);
            tree.VariableTypes["PatrolPath"] = typeof(SharedPath);
            tree.VariableTypes["TargetGameObject"] = typeof(SharedGameObject);
            return tree;
        }
    }
}
