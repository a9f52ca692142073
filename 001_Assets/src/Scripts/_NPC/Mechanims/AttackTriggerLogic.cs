/*
 * Relays animation events to the AIEntityController found among the parents at Start: attacks go
 * to the legacy or current attack call depending on a serialized flag, and skill triggers go to
 * the owner's CharacterView.
 */
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;

public class AttackTriggerLogic : MonoBehaviour
{
    public AIEntityController AiController { get; set; }
    
    private CharacterView _charView;

    [SerializeField] private bool _useLegacyLogic = true;
    
    public void AttackStartAction()
    {
        if (_useLegacyLogic)
        {
            AiController.PerformAttackLegacy(null, 1);
            return;
        }

        AiController.PerformAttack(1f);
    }

    public void OnSkillTrigger()
    {
        if (_charView == null)
        {
            _charView = AiController.OwnerTargeteable as CharacterView;
        }

        _charView.OnSkillTrigger();
    }

    private void Start()
    {
        AiController = GetComponentInParent<AIEntityController>();
    }
}
