namespace EvroNo.Client
{
    /// <summary>
    /// The choice made in the error window; closing it without a choice counts as Cancel.
    /// </summary>
    public enum ErrorWindowResults
    {
        Cancel,
        Retry,
        Abort
    }
}
