/*
 * Skill step that shows a DoozyUI notification from a prefab name with a lifetime, title and
 * message. It completes the next frame without waiting for that lifetime to run out.
 */
using System.Collections;
using System.Collections.Generic;

using DoozyUI;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class UIMessageAction : SkillAction
    {
        private string _prefabName;
        private float _lifetime;
        private string _title;
        private string _message;

        public UIMessageAction(Characters.Character source, SkillActionsSequence sequence, string prefabName, float lifetime, string title, string message) : base(source, sequence)
        {
            _prefabName = prefabName;
            _lifetime = lifetime;
            _title = title;
            _message = message;
        }

        protected override IEnumerator PerformRoutine()
        {
            UIManager.ShowNotification(_prefabName, _lifetime, false, _title, _message);
            yield return null;
        }
        

    }
}
