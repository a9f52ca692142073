// Stand-in for PlayMaker's action attributes (the PlayMaker asset is not available outside Unity): markers only.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public readonly string category;

        public ActionCategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string text;

        public TooltipAttribute(string text)
        {
            this.text = text;
        }
    }
}
