/*
 * UI number that shows a score, tweens itself to a world position and calls an optional callback
 * when it arrives. PlaySound forwards a sound name to the injected audio system.
 */
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    public class ScoreNumberDisplayer : MonoBehaviour
    {
        [Header("Parameters")]
        [SerializeField]
        private float _moveDuration;

        [SerializeField]
        private AnimationCurve _speedCurve;

        [Header("References")] 
        [SerializeField]
        private TextMeshProUGUI _uiNumberLabel;

        [SerializeField]
        private ParticleSystem _appearParticles;

        [SerializeField]
        private ParticleSystem _trailParticles;

        [Inject]
        private AudioSystem _audioSystem;

        private Vector3 _targetPosition;
        private Action _onFinishAction;

        private VertexGradient _originalColor;

        /// <summary>
        /// The callback is stored in a field that the sequence reads when it ends. Calling Show
        /// again before the first tween finishes therefore makes both sequences call the newer
        /// callback.
        /// </summary>
        public void Show(int number, Vector3 finalPosition, Action onFinish = null)
        {
            if (_uiNumberLabel != null)
            {
                _uiNumberLabel.text = number.ToDotSeparated();
            }
            
            _targetPosition = finalPosition;
            _onFinishAction = onFinish;
            
            var sequence = DOTween.Sequence();

            // _speedCurve serves as the custom ease over _moveDuration seconds.
            sequence.Append(transform.DOMove(_targetPosition, _moveDuration)
                .SetEase(_speedCurve));

            sequence.AppendCallback(() =>
            {
                if (_onFinishAction != null)
                {
                    _onFinishAction();
                }
            });
            
            sequence.Play();
        }

        public void PlaySound(string name)
        {
            _audioSystem.Play(name);
        }
    }
}
