using System;

namespace Zaltanix.Frameworks.Assertion.Systems
{
    public class AssertionSystem : IAssertionSystem
    {
        public bool IsEqual(object expected, object actual, string message, EErrorMode mode = EErrorMode.Default)
        {
            return Check(AreEqual(expected, actual), message, mode);
        }

        public bool IsNotEqual(object expected, object actual, string message, EErrorMode mode = EErrorMode.Default)
        {
            return !Check(AreEqual(expected, actual), message, mode);
        }

        public bool IsTrue(bool condition, string message, EErrorMode mode = EErrorMode.Default)
        {
            return Check(condition, message, mode);
        }

        public bool IsFalse(bool condition, string message, EErrorMode mode = EErrorMode.Default)
        {
            return Check(!condition, message, mode);
        }

        private static bool Check(bool failed, string message, EErrorMode mode)
        {
            if (!failed) return false;

            switch (mode)
            {
                case EErrorMode.NONE:
                case EErrorMode.doNotLogError:
                    break;
                case EErrorMode.Exception:
                case EErrorMode.ThrowError:
                case EErrorMode.FAIL_FAST:
                    UnityEngine.Debug.LogException(new InvalidOperationException("Assertion failed: " + message));
                    break;
                default:
                    UnityEngine.Debug.LogError("Assertion failed: " + message);
                    break;
            }
            return true;
        }

        private static bool AreEqual(object expected, object actual)
        {
            if (IsNull(expected)) return IsNull(actual);
            if (IsNull(actual)) return false;
            return expected.Equals(actual);
        }

        private static bool IsNull(object value)
        {
            return value == null || (value is UnityEngine.Object unityObject && unityObject == null);
        }
    }
}
