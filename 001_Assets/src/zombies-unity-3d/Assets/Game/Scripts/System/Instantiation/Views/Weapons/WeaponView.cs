/*
 * Shows a weapon and plays its firing effect. Shoot picks a one-shot effect by weapon type, spawns
 * it at the projectile pivot and turns it to face away from the shooter along the x axis. Show
 * does nothing, so the view keeps no display state of its own.
 */
using ZaltanixCore.Project.Zombies.Model.Characters;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zaltanix.Zombies.Model.Items;
using Zenject;
using Zaltanix.Zombies.Systems;
using ZaltanixCore.Project.Zombies.Model.Items;

public class WeaponView : View<Weapon>
{
    /// <summary>
    /// This is a public field, so Unity serializes it. Both the effect position and the facing
    /// direction are taken from it.
    /// </summary>
    public Transform ProjectilePivot;
    
    [Inject] private OneShotFXSystem _fxSystem;
    [Inject] private Zaltanix.Core.Game.Audio.AudioSystem _audioSystem;

    protected override void Show(Weapon model)
    {
    }

    public void Shoot(Transform source)
    {
        OneShotFx projectile = null;
        // Melee types, and any type not listed here, play no effect and leave projectile null.
        // Handgun, Revolver and DesertEagle share one effect.
        switch (Model.Type)
        {
            case Weapon.EType.Bat:
                break;
            case Weapon.EType.Pipeline:
                break;
            case Weapon.EType.PoliceBaton:
                break;
            case Weapon.EType.Pitchfork:
                break;
            case Weapon.EType.Shotgun:
                projectile = this._fxSystem.Play("FX_ShotGunShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.Beretta:
                projectile = this._fxSystem.Play("FX_BerettaShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.Handgun:
                projectile = this._fxSystem.Play("FX_RevolverShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.Revolver:
                projectile = this._fxSystem.Play("FX_RevolverShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.DesertEagle:
                projectile = this._fxSystem.Play("FX_RevolverShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.HockeyStick:
                break;
            case Weapon.EType.Uzi:
                projectile = this._fxSystem.Play("FX_AutomaticShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.Shield:
                break;
            case Weapon.EType.SniperRifle:
                projectile = this._fxSystem.Play("FX_SniperShoot", this.ProjectilePivot.position);
                break;
            case Weapon.EType.Syringe:
                projectile = this._fxSystem.Play("FX_SyringeShoot", this.ProjectilePivot.position);
                break;
        }

        // The direction runs from the source to the pivot. A positive x keeps the default
        // rotation, a negative x turns the effect 180 degrees about the vertical axis, and an x of
        // exactly zero keeps identity. For example, a source at x 2 and a pivot at x 1 give x -1,
        // so the effect is flipped.
        Vector3 dir = this.ProjectilePivot.position - source.transform.position;
        dir = dir.normalized;
        Quaternion rot = Quaternion.identity;

        if (dir.x > 0f)
        {
            rot = Quaternion.Euler(0f,0f,0f);
        }
        else if(dir.x < 0f)
        {
            rot = Quaternion.Euler(0f, 180f, 0f);
        }

        // Only an effect that was actually played gets rotated.
        if (projectile != null)
        {
            projectile.transform.rotation = rot;
        }            
    }
}
