/*
 * PositionAnimated marked as IOutAnimated; it adds no members of its own.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Animations
{
    public class OutPositionAnimated : PositionAnimated, IOutAnimated
    {

    }
}
