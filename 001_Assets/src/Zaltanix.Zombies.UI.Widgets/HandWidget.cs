/*
 * Plays a looping hand gesture that drags from one local point to another. DragLocal initializes
 * and shows the menu, then builds a DOTween sequence: fade the hand in, start the drag particles,
 * move, stop the particles, fade out, snap back and pause, repeating forever. Only one sequence is
 * tracked at a time; Stop kills it, and hiding the menu calls Stop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.UI.Menus;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class HandWidget : Menu
    {
        [SerializeField] private RectTransform _handTransform;
        [SerializeField] private Image _hand;

        [SerializeField] private ParticleSystem _dragFx;

        private Sequence _currentSequence;

        protected override void InitializeMenu()
        {
        }

        protected override void CleanMenu()
        {
        }

        protected override void ShowMenu()
        {
        }

        protected override void HideMenu()
        {
            Stop();
        }

        public void DragLocal(Vector3 startPosition, Vector3 endPosition, float duration)
        {
            Initialize();

            Show(false);
            
            _dragFx.Stop();
            
            _handTransform.localPosition = startPosition;
            
            Color color = _hand.color;
            // Alpha is set to 0 so the fade-in always starts from invisible, even if an earlier
            // run was killed mid-fade.
            color.a = 0;
            _hand.color = color;

            // The earlier sequence is killed before its reference is replaced, so an untracked
            // loop is not left running.
            Stop();

            _currentSequence = DOTween.Sequence();
            
            _currentSequence.Append(_hand.DOFade(1, 0.2f));
            _currentSequence.AppendInterval(0.2f);
            _currentSequence.AppendCallback(() => { _dragFx.Play(); });
            
            _currentSequence.Append(_handTransform.DOLocalMove(endPosition, duration).SetEase(Ease.OutSine));
            _currentSequence.AppendInterval(0.5f);
            
            _currentSequence.AppendCallback(() => { _dragFx.Stop(); });
            
            _currentSequence.Append(_hand.DOFade(0, 0.2f));
            // A zero-duration move snaps the hand back to the start while it is invisible.
            _currentSequence.Append(_handTransform.DOLocalMove(startPosition, 0));
            _currentSequence.AppendInterval(1f);
            // SetUpdate(true) runs the sequence on unscaled time, so it keeps playing when
            // Time.timeScale is 0, and -1 loops it forever; one loop lasts duration + 2.1 s, for
            // example 3.1 s for a 1 s drag.
            _currentSequence.SetUpdate(true).SetLoops(-1);
            
            _currentSequence.Play();
        }
        
        public void Stop()
        {
            if(_currentSequence != null)
            {
                _currentSequence.Kill();
                // Clearing the reference makes a second Stop call do nothing.
                _currentSequence = null;
            }
        }
    }
}
