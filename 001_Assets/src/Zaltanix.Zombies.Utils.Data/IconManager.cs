using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Data
{
    using System;

    /// <summary>
    /// Manages the icons of zombie survivor
    /// </summary>
    public class IconManager : MonoBehaviour
    {
        /// <summary>
        /// The associations between names and sprites
        /// </summary>
        public IconManagerNode[] icons;

        /// <summary>
        /// Gets the Sprite corresponding to the asked reference
        /// </summary>
        /// <param name="name">Key name corresponding to the sprite</param>
        /// <returns>The asked sprite, null if the requested name is not found</returns>
        public Sprite Get(string name)
        {
            // Linear search in array order. The first node with a matching name wins, so a
            // duplicate name hides later entries.
            for (int i = 0; i < icons.Length; i++)
            {
                if (icons[i].name == name)
                    return icons[i].sprite;
            }

            return null;
        }

        /// <summary>
        /// Gets the gem pack Sprite corresponding to the given amount of gems
        /// </summary>
        /// <param name="gemsValue">Amount of gems</param>
        /// <returns>The asked sprite, null if the pack icon is not found</returns>
        public Sprite GetGemPack(int gemsValue)
        {
            var resultPackName = "CODI50GEMS"; 
            
            Dictionary<Func<int, bool>, string> dict = new Dictionary<Func<int, bool>, string>()
            {
                {x => x <    10, "CODI0GEMS"},
                {x => x <   500, "CODI1GEMS"},
                {x => x <  1200, "CODI5GEMS"},
                {x => x <  2500, "CODI10GEMS"},
                {x => x <  6500, "CODI20GEMS"},
                {_ => true, "CODI50GEMS"}
            };
            // The first entry whose bound accepts the value is used. 700 gems fails < 10 and < 500
            // and passes < 1200, giving CODI5GEMS. The catch-all entry keeps First from throwing
            // for large values.
            resultPackName = dict.First(sw => sw.Key(gemsValue)).Value;
            
            // Null when no icon is registered under the chosen pack name.
            return Get(resultPackName);
        }

        /// <summary>
        /// Node for icon association
        /// </summary>
        [Serializable]
        public struct IconManagerNode
        {
            /// <summary>
            /// The reference name
            /// </summary>
            public string name;

            /// <summary>
            /// The corresponding sprite
            /// </summary>
            public Sprite sprite;
        }
    }
}
