/*
 * Forwards show and hide calls to a DoozyUI element; passing true asks for the change without its
 * transition.
 */
using DoozyUI;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Menus
{
    public class BanMenu : MonoBehaviour
    {
        public DoozyUI.UIElement uiElement;

        public void Show(bool instant = false)
        {
            uiElement.Show(instant);
        }

        public void Hide(bool instant = false)
        {
            uiElement.Hide(instant);
        }
    }
}
