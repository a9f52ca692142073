/*
 * PositionAnimated marked as IInAnimated; it adds no members of its own.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Animations
{
    public class InPositionAnimated : PositionAnimated, IInAnimated
    {

    }
}
