using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class LocalizedText : Dictionary<string, string>
    {
        private const string FallbackLanguage = "English";

        public string GetText()
        {
            string text;
            if (TryGetValue(Application.systemLanguage.ToString(), out text) || TryGetValue(FallbackLanguage, out text))
            {
                return text;
            }

            foreach (string value in Values)
            {
                return value;
            }
            return string.Empty;
        }
    }
}
