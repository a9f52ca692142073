namespace Zaltanix.Frameworks.Assertion.Systems
{
    public interface IAssertionSystem
    {
        bool IsEqual(object expected, object actual, string message, EErrorMode mode = EErrorMode.Default);
        bool IsNotEqual(object expected, object actual, string message, EErrorMode mode = EErrorMode.Default);
        bool IsTrue(bool condition, string message, EErrorMode mode = EErrorMode.Default);
        bool IsFalse(bool condition, string message, EErrorMode mode = EErrorMode.Default);
    }
}
