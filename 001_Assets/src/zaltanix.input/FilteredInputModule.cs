using System;
using UnityEngine;

namespace zaltanix.input
{
    public class FilteredInputModule : MonoBehaviour
    {
        public string clickableObject;
        public string[] clickableWithoutCallbackObjects;
        public Action onTouchHandled;
        public Action onTouchUnhandled;

        public bool Filter(GameObject target)
        {
            if (clickableObject == null)
            {
                return true;
            }
            if (clickableObject == string.Empty || IsNamed(target, clickableObject))
            {
                onTouchHandled?.Invoke();
                return true;
            }
            if (clickableWithoutCallbackObjects != null)
            {
                foreach (string objectName in clickableWithoutCallbackObjects)
                {
                    if (IsNamed(target, objectName))
                    {
                        return true;
                    }
                }
            }
            onTouchUnhandled?.Invoke();
            return false;
        }

        private static bool IsNamed(GameObject target, string objectName)
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                if (t.name == objectName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
