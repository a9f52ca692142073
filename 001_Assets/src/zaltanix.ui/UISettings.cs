using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.ui
{
    [CreateAssetMenu(fileName = "UISettings", menuName = "Zaltanix/UI Settings")]
    public class UISettings : ScriptableObject
    {
        public List<MenuModel> menus = new List<MenuModel>();
    }
}
