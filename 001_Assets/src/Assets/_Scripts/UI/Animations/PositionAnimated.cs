/*
 * Builds a DOTween sequence that moves this transform to a fixed target position over the set
 * duration, eased by a curve.
 */
using UnityEngine;

//Asset import
using DG.Tweening;

namespace Zaltanix.Zombies.UI.Animations
{
	public class PositionAnimated : Animated
	{
		[SerializeField, Range(0, 10)] private float _duration;
		[SerializeField] private bool _isLocal;
		[SerializeField] private Vector3 _position;

		[SerializeField] private AnimationCurve _speedCurve = AnimationCurve.Linear(0, 0, 1, 1);

		public override Sequence Animation()
		{
			Sequence sequence = DOTween.Sequence();

			// Local mode targets localPosition, so the parent's transform applies; the default
			// linear curve gives constant speed.
			if(_isLocal) sequence.Append(transform.DOLocalMove(_position, _duration).SetEase(_speedCurve));
			else sequence.Append(transform.DOMove(_position, _duration).SetEase(_speedCurve));

			return sequence;
		}
	}
}
