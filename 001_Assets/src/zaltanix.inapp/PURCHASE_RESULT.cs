namespace zaltanix.inapp
{
    public enum PURCHASE_RESULT
    {
        SUCCESS,
        CANCELED,
        FAIL
    }
}
