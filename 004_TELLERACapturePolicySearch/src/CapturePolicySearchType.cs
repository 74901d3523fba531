namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Only one search kind exists at present.
    /// </summary>
    public enum CapturePolicySearchType
    {
        Exchange,
    }
}
