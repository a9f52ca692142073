namespace zaltanix.coreserver.calls.gachas
{
    public enum GachaType
    {
        NONE,
        NORMAL,
        ITEM,
        CHARACTER,
        FRAGMENTS
    }
}
