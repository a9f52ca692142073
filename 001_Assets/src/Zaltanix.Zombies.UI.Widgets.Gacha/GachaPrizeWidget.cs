/*
 * A face-down prize card that flips to show its prize. Show caches the SpriteByRarity and Animator
 * components, wires the reveal button and ends by calling Hide, so each shown card starts hidden,
 * with a back sprite picked by the model's rarity. Hide and Reveal swap the two areas, set
 * IsRevealed, run subclass hooks before and after, and publish an event on the message bus. A
 * click only publishes a click event and never reveals the card itself, so a listener must call
 * Reveal. Each event carries the widget, so listeners can read its rarity and state.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    [RequireComponent(typeof(SpriteByRarity))]
    public abstract class GachaPrizeWidget<T> : View<T>, IGachaPrizeWidget where T : GachaPrizeModel
    {
        [SerializeField] protected GameObject HiddenArea;
        [SerializeField] protected Button RevealButton;

        [SerializeField] protected GameObject RevealedArea;
        [SerializeField] protected Image HiddenImage;

        protected SpriteByRarity SpriteByRarity;
        protected Animator Animator;

        [Inject] private IMessageBus _messageBus;

        public ERarity Rarity
        {
            get { return Model.Rarity; }
        }

        public bool IsRevealed { get; private set; }

        protected override void Show(T model)
        {
            // The components are fetched here and not at startup, so Reveal must not run before
            // Show: the Animator field is still null until then.
            SpriteByRarity = GetComponent<SpriteByRarity>();
            Animator = GetComponent<Animator>();
            RevealButton.onClick.AddListener(OnCardClicked);
            // Because Show ends in Hide, a hidden event is published for every widget that is
            // shown.
            Hide();
        }

        public override void Clean()
        {
            // This undoes the AddListener in Show; without it, each further Show would add another
            // handler and one click would send several events.
            RevealButton.onClick.RemoveListener(OnCardClicked);
            base.Clean();
        }

        public void UpdateView(GachaPrizeModel model)
        {
            // The as cast gives null when the prize model is not of this widget's type, and that
            // null is passed on to the base UpdateView.
            base.UpdateView(model as T);
        }

        public virtual void Hide()
        {
            PreHide();

            IsRevealed = false;
            HiddenArea.SetActive(true);
            RevealedArea.SetActive(false);

            // SpriteByRarity is only set in Show, so a Hide before Show leaves the back sprite as
            // it was in the prefab.
            if (SpriteByRarity != null)
            {
                HiddenImage.sprite = SpriteByRarity.Get(Rarity);
            }

            PostHide();

            _messageBus.Notify(new GachaPrizeWidgetHidenEvent(this));
        }


        public virtual void Reveal()
        {
            PreReveal();

            IsRevealed = true;
            HiddenArea.SetActive(false);
            RevealedArea.SetActive(true);
            // The trigger name has to match a parameter in the Animator controller.
            Animator.SetTrigger("Reveal");

            PostReveal();

            _messageBus.Notify(new GachaPrizeWidgetRevealedEvent(this));
        }

        public void OnCardClicked()
        {
           _messageBus.Notify(new GachaPrizeWidgetCardClickedEvent(this));
        }

        #region State Machine Methods

        protected virtual void PreReveal()
        {
        }

        protected virtual void PostReveal()
        {
        }

        protected virtual void PreHide()
        {
        }

        protected virtual void PostHide()
        {
        }

        #endregion
    }

    public class GachaPrizeWidgetEvent : IMessageBusEvent
    {
        public IGachaPrizeWidget Widget { get; private set; }

        public GachaPrizeWidgetEvent(IGachaPrizeWidget widget)
        {
            Widget = widget;
        }
    }

    public class GachaPrizeWidgetRevealedEvent : GachaPrizeWidgetEvent
    {
        public GachaPrizeWidgetRevealedEvent(IGachaPrizeWidget widget) : base(widget)
        {
        }
    }

    public class GachaPrizeWidgetHidenEvent : GachaPrizeWidgetEvent
    {
        public GachaPrizeWidgetHidenEvent(IGachaPrizeWidget widget) : base(widget)
        {
        }
    }

    public class GachaPrizeWidgetCardClickedEvent : GachaPrizeWidgetEvent
    {
        public GachaPrizeWidgetCardClickedEvent(IGachaPrizeWidget widget) : base(widget)
        {
        }
    }
}
