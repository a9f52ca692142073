/*
 * Menu that shows a pulsing arrow inside a container that can be moved in world or local space.
 * SetAngle points the arrow and starts an endless back-and-forth tween. Stop kills that tween, and
 * hiding the menu calls Stop so no tween keeps running.
 */
using Zaltanix.Zombies.UI.Menus;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ArrowWidget : Menu
    {
        [SerializeField] private RectTransform _arrowContainerTransform = null;
        [SerializeField] private RectTransform _arrowTransform          = null;

        private Sequence _currentSequence;
        
        public void SetPosition(Vector3 position)
        {
            _arrowContainerTransform.position = position;
        }
        
        public void SetLocalPosition(Vector3 localPosition)
        {
            _arrowContainerTransform.localPosition = localPosition;
        }

        public void AddToLocalPosition(Vector3 localPosition)
        {
            _arrowContainerTransform.localPosition += localPosition;
        }
        
        /// <summary>
        /// Kills any running sequence first so the old tween does not keep moving the arrow.
        /// Example: angle 90 gives path (0,10,0). The arrow starts at (0,-10,0) with scale 0.9 and
        /// moves to (0,10,0) while growing to 1.1 over 0.5 s. It then yoyos forever, and
        /// SetUpdate(true) lets it ignore Time.timeScale.
        /// </summary>
        public void SetAngle(float angle)
        {
            Stop();
            
            _arrowTransform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            Vector3 path = Quaternion.AngleAxis(angle, Vector3.forward) * new Vector3(10, 0, 0);
            _arrowTransform.localPosition = -path;
            _arrowTransform.localScale    = Vector3.one * 0.9f;

            _currentSequence = DOTween.Sequence();
            _currentSequence
                .Append(_arrowTransform.DOLocalMove(path, 0.5f).SetEase(Ease.OutSine))
                .Join(_arrowTransform.DOScale(1.1f, 0.5f).SetEase(Ease.OutSine))
                .SetLoops(-1, LoopType.Yoyo)
                .SetUpdate(true)
                .Play();
        }

        /// <summary>
        /// Safe to call repeatedly; the null check makes a second call do nothing.
        /// </summary>
        public void Stop()
        {
            if (_currentSequence != null)
            {
                _currentSequence.Kill();
                _currentSequence = null;
            }
        }

        protected override void InitializeMenu() { }

        protected override void CleanMenu() { }

        protected override void ShowMenu() { }

        protected override void HideMenu()
        {
            Stop();
        }
    }
}
