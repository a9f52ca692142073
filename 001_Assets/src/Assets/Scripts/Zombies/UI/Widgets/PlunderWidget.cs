/*
 * Pooled world-UI marker for a plunder in progress. Show stores a position and starts the DoozyUI
 * element, SetProgress fills the foreground image, and Hide starts the exit. OnOutAnimationFinish
 * returns the object to the pool given by SetPool, so SetPool must run before the widget finishes
 * hiding. ShowPlunderWidgetFinishFx spawns a one-shot particle from the injected world-UI pool.
 */
using Zaltanix.Core.Game.Utils.Pools;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using EffectObject = Zaltanix.Zombies.Utils.Behaviours.Particles.OneShotParticle;
using PoolByType = Zaltanix.Zombies.Utils.Data.PoolByType;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class PlunderWidget : MonoBehaviour
    {
        public DoozyUI.UIElement uiElement;
        public Image foreground;
        
        protected ObjectPool _pool;
        private Vector3 _position;
        private Vector3 _finalLocalPosition;

        [Inject(Id = "world_ui_fx")] protected PoolByType _worldUIFx;

        public void SetPool(ObjectPool pool)
        {
            _pool = pool;
        }
        
        public void Show(Vector3 position)
        {
            _position = position;
            
            uiElement.Show(false);
            
            OnInAnimationStart();
        }
        
        public void Hide()
        {
            uiElement.Hide(false);
            
            OnOutAnimationStart();
        }
        
        public void SetProgress(float progress)
        {
            foreground.fillAmount = progress;
        }


        public void OnInAnimationStart()
        {
            // Places the widget at the stored world position, then shifts it by fixed local x and
            // y offsets and flattens z to 0. The result is kept in _finalLocalPosition.
            transform.position = _position;
            
            _finalLocalPosition = transform.localPosition;
            
            _finalLocalPosition.x -= 69f;
            _finalLocalPosition.y -= 80f;
            _finalLocalPosition.z = 0;
            
            transform.localPosition = _finalLocalPosition;
        }
        
        public void OnOutAnimationStart()
        {
            transform.position = _finalLocalPosition;
        }
        
        public void OnOutAnimationFinish()
        {
            _pool.Free(gameObject);
        }

        public void ShowPlunderWidgetFinishFx()
        {
            ObjectPool fxPool = _worldUIFx.FindPool("PlunderWidgetFinish");
            
            EffectObject effect = fxPool.Provide().GetComponent<EffectObject>();

            // Parenting first lets the zeroed local position and unit scale place the effect
            // exactly on the widget. Reparenting with worldPositionStays keeps that placement but
            // detaches the effect, so it is not carried along when this widget goes back to its
            // pool.
            effect.transform.SetParent(transform);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;

            effect.transform.SetParent(transform.parent, true);
            
            effect.pool = fxPool;
            effect.Play();
        }
    }
}
