// Stand-in for DOTween's physics module shortcuts (the DOTween asset is not available outside Unity).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModulePhysics
    {
        public static TweenerCore<Quaternion> DORotate(this Rigidbody target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Shortcut.Make(target, () => target.rotation, x => target.rotation = x, Quaternion.Euler(endValue), duration, Shortcut.RotationLerp(endValue, mode));
        }

        public static Sequence DOJump(this Rigidbody target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return Shortcut.Jump(target, () => target.position, x => target.position = x, endValue, jumpPower, numJumps, duration);
        }
    }
}
