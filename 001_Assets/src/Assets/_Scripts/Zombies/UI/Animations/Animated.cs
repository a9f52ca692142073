/*
 * Abstract MonoBehaviour base whose subclasses build their UI animation as a DOTween Sequence.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Animations
{
    public abstract class Animated : MonoBehaviour, IAnimated
    {
        public abstract Sequence Animation();
    } 
}
