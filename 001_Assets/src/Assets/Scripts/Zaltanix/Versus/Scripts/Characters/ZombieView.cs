/*
 * Gives a character view its body by borrowing a random zombie model from an injected controller,
 * parenting it under ZombiePivot, and wiring that model's Animator, attack trigger and hand pivots
 * into the movement and AI controllers during Show. Clean hands the same object and pool index
 * back to the controller, so Show must have run before Clean for there to be a model to return.
 */
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Weapons;
using UnityEngine;
using Zenject;

public class ZombieView : CharacterView
{
    [Inject] private ZombieModelsController _zombieModelsController;

    //when pivot does not match the model's pivot, can use this to fix it
    public Transform ZombiePivot;

    private GameObject _zombieObject;
    /// <summary>
    /// Index handed out by GetRandomZombieModel together with the model and passed back with it to
    /// ReleaseZombie in Clean.
    /// </summary>
    private int _zombieModelPoolIdx;

    protected override void Show(Character model)
    {
        _zombieObject = _zombieModelsController.GetRandomZombieModel(out _zombieModelPoolIdx);
        // With no model the method returns before base.Show, so none of the wiring below happens.
        if (_zombieObject == null)
        {
            Debug.LogError("No random zombie created!!");
            return;
        }
        
        _zombieObject.transform.SetParent(ZombiePivot);
        _zombieObject.transform.localPosition = Vector3.zero;
        _zombieObject.transform.localRotation = Quaternion.identity;
        
        base.Show(model);
        
        var animator = _zombieObject.GetComponent<Animator>();
        MovementController.SerAnimator(animator);
        
        var attackTriggerLogic = _zombieObject.GetComponent<AttackTriggerLogic>();
        attackTriggerLogic.AiController = AiController;
        
        AiController.SerAnimator(animator);

        var zombiePivots = _zombieObject.GetComponent<ZombieWeaponPivotsHelper>();
        // Cleared before refilling so the list holds only this model's hand pivots and none added
        // by an earlier Show.
        AiController.ProjectilePivots.Clear();
        foreach (var pivotObj in zombiePivots.HandPivotsList)
        {
            AiController.ProjectilePivots.Add(pivotObj.transform);
        }
    }

    public override void Clean()
    {
        base.Clean();
        _zombieModelsController.ReleaseZombie(_zombieObject, _zombieModelPoolIdx);
    }
}
