/*
 * Routes UIElement's initialize and clean hooks, sealed here, to InitializeWidget and CleanWidget,
 * the only two members subclasses implement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
	public abstract class Widget : UIElement 
	{
        protected sealed override void InitializeInternal()
        {
            this.InitializeWidget();
        }

        protected sealed override void CleanInternal()
        {
			this.CleanWidget();
        }

        protected abstract void InitializeWidget();
        protected abstract void CleanWidget();
    }
}
