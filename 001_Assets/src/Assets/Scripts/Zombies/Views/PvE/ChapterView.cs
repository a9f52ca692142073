/*
 * Shows a chapter entry: the title is localized from the chapter's Id, and the model is kept in
 * Chapter for the click handler. While the tutorial runs, the GameObject is renamed after the
 * chapter. Clicks are forwarded to a callback that the owner sets with SetClickCallBack.
 */
using zaltanix.corebase.user;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.PvE
{
    public class ChapterView : View<Chapter>
    {
        public LocalizedLabel _titleLabel;

        public Chapter Chapter { get; private set; }

        public Transform AttackWidgetPivotLeft;
        public Transform AttackWidgetPivotRight;

        public delegate void OnClicked(ChapterView widget);

        [Inject(Id = "localplayer")] private UserModel _user;

        /// <summary>
        /// Stays null until SetClickCallBack is called; OnClick does nothing while it is null.
        /// </summary>
        private OnClicked _clickCallback;

        public void SetClickCallBack(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        protected override void Show(Chapter model)
        {
            _titleLabel.key = model.Id;
            _titleLabel.Localize();

            Chapter = model;
            if (_user.isTutorialRunning)
            {
                // Gives the widget a predictable name, e.g. a chapter with Id X becomes "XWidget".
                gameObject.name = model.Id + "Widget";
            }
        }

        public void OnClick()
        {
            if (_clickCallback != null)
            {
                _clickCallback.Invoke(this);
            }
        }
    }
}
