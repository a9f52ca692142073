namespace Zaltanix.Frameworks.Assertion.Systems
{
    public enum EErrorMode
    {
        Default,
        ERROR,
        NONE,
        doNotLogError,
        Exception,
        ThrowError,
        FAIL_FAST
    }
}
