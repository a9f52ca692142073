/*
 * Reports an attack cycle through OnAttackCycle from two private flags, and on a trigger entry
 * from a collider on the layer named "Characters" looks up that collider's CharacterView.
 */
using System;
using Zaltanix.Core.Events;
using Zaltanix.Zombies.ModelLegacy.Characters;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;

public class HiddenAttackActionLogic : MonoBehaviour
{
    private Action _onStartAttack;
    private Action _onEndAttack;

    private bool _isPreAttacking;
    private bool _isAttacking;
    
    private BoxCollider _collider;

    public bool OnAttackCycle => _isPreAttacking || _isAttacking;

    public void Initialize()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer).Equals("Characters"))
        {
            var target = other.GetComponent<CharacterView>();
        }
    }
}
