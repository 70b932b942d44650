namespace zaltanix.inapp
{
    /// <summary>
    /// How a purchase ended, or IN_PROCESS while it runs.
    /// </summary>
    public enum PURCHASE_RESULT
    {
        SUCCESS,
        ERROR,
        CANCEL,
        IN_PROCESS
    }
}
