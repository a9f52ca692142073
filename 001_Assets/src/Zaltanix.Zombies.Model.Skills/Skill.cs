/*
 * Base skill model. The constructor turns the template's strings into target enums, each with a
 * fallback value, and pairs the value types with their numbers. AssociateTo binds the skill to a
 * character view, registers it with that view's AI controller and attaches each value to the
 * view's stats. Perform asks the subclass's CreateActions for an action sequence and starts it
 * only if the sequence is valid. Call AssociateTo before Perform, since subclasses read OwnerView.
 * Call Perform before IsCompleted, which reads the stored sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Quests;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Skills.Values;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Improvements;
using Zaltanix.Zombies.Views.Rooms;

namespace Zaltanix.Zombies.Model.Skills
{
    public class Skill : IModel
    {
        public Action<bool> OnSkillExecution;

        public Action OnSkillDisabled;

        public Action OnSkillHideFeedback;

        public Coroutine TriggeredSkillRoutine;

        protected List<ITargeteable> targets;

        /// <summary>
        /// Holds the sequence from the latest Perform call; it stays null until Perform runs, and
        /// also when CreateActions returns null.
        /// </summary>
        SkillActionsSequence _skillSequence;

        public bool IsSkillWaitingForTarget;

        /// <summary>
        /// Target cell coordinates read by subclasses, for example ScoutWarehouseSkill, when
        /// building their actions.
        /// </summary>
        public int GridTargetingX;

        public int GridTargetingY;

        public enum ETargetFocus
        {
            None,
            Self,
            FriendlyCharacters,
            EnemyCharacters,
            EnemyDefenses,
            Enemy
        }

        public enum ETargetFilter
        {
            All,
            VerticalWall,
            HorizontalWall,
            Warehouse
        }

        public enum ETargetType
        {
            None,
            Room
        }

        public enum ERange
        {
            Self = 0,
            Same = 1,
            HorizontalAdjacent = 2,
            VerticalAdjacent = 3,
            Infinity = 4,
            SameHorizontal = 5
        }

        public Skill(SkillStaticModel template)
        {
            Template            = template;

            // Each template string is converted with the enum value passed as the fallback, for
            // example None for TargetFocus.
            TargetFocus         = template.target_focus.ToEnum(ETargetFocus.None);
            TargetFilter        = template.target_filter.ToEnum(ETargetFilter.All);
            TargetType          = template.target_type.ToEnum(ETargetType.None);
            Range               = template.range.ToEnum(ERange.Self);

            Values = new List<Value>();
            // Types and numbers are paired by index, and the loop stops at the shorter array:
            // three types with two numbers give two Values, and the extra type is ignored.
            for (var i = 0; i < template.values_type.Length && i < template.values.Length; i++)
            {
                var type = template.values_type[i].ToEnum(Value.EType.Flat);
                var valueNumeral = template.values[i];
                var value = new Value(type, valueNumeral);
                Values.Add(value);
            }
            IsSkillWaitingForTarget = false;
        }

        /// <summary>
        /// The setter writes into the shared template, so NameKey and DescriptionKey change with
        /// it, as does every other Skill built from the same template.
        /// </summary>
        public string Id
        {
            get { return Template.id; }
            set { Template.id = value; }
        }

        public SkillStaticModel Template { get; private set; }
        public string NameKey { get { return Template.id; } }
        /// <summary>
        /// For example, id "X" gives the key "X_DESCRIPTION".
        /// </summary>
        public string DescriptionKey { get { return Template.id + "_DESCRIPTION"; } }
        public ETargetType TargetType { get; private set; }
        public ETargetFilter TargetFilter { get; private set; }
        public ETargetFocus TargetFocus { get; private set; }
        public ERange Range { get; private set; }
        public List<Value> Values { get; private set; }
        public Character Owner { get; private set; }
        public CharacterView OwnerView { get; private set; }
        public RoomModel TargettedRoom { get; set; }

        virtual public void OnSightLogic()
        {
        }
        virtual protected IEnumerator SkillRoutine(GameObject obj)
        {
            yield break;
        }

        /// <summary>
        /// The stored sequence is replaced even when it turns out null or invalid, so a later
        /// IsCompleted refers to this attempt, not to an earlier run.
        /// </summary>
        public bool Perform(Action<bool> onExecutionSuccess)
        {
            _skillSequence = CreateActions(onExecutionSuccess);
            if (_skillSequence == null)
            {
                return false;
            }
            if (!_skillSequence.IsSequenceValid)
            {
                Debug.LogWarning("No sequences were created by CreateActions, check desired conditions in case");
                return false;
            }
            _skillSequence.Perform();
            return true;
        }

        /// <summary>
        /// Throws a NullReferenceException if Perform was never called or its last CreateActions
        /// returned null.
        /// </summary>
        public bool IsCompleted()
        {
            return _skillSequence.IsCompleted;
        }

        public void AssociateTo(CharacterView view)
        {
            OwnerView = view;
            Owner = view.Model;
            // The AI controller receives this skill before the values are bound to the view's
            // stats.
            view.AiController.AssociateSkill(this);

            for (int i = 0; i < Values.Count; i++)
            {
                Values[i].AssociateTo(view.Stats);
            }
        }

        /// <summary>
        /// Always logs a warning and returns null, whatever the template.
        /// </summary>
        public static Skill Create(SkillStaticModel template)
        {
            Debug.LogWarning("Deprecated: used bhvr trees as skill logic! Returning null");
            return null;
        }

        /// <summary>
        /// Subclasses override this to chain their actions; the null default makes Perform return
        /// false.
        /// </summary>
        virtual protected SkillActionsSequence CreateActions(Action<bool> onExecutionSuccess)
        {
            return null;
        }

        /// <summary>
        /// Returns 0 after logging for an index out of range or a null entry; with two values,
        /// index 2 gives 0.
        /// </summary>
        public float GetFinalValue(int index)
        {
            if (index < 0 || index >= Values.Count)
            {
                Debug.LogError("Skill " + Id + " has no value at index " + index + ". Check the definition is correct.");
                return 0;
            }
            if (Values[index] == null)
            {
                Debug.LogError("Skill " + Id + " has a `null` at index " + index + ". Check values creation.");
                return 0;
            }
            return Values[index].FinalValue;
        }
    }
}
