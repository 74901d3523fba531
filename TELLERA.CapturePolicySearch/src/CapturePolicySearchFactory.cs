namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Creates the capture policy search of the given kind.
    /// </summary>
    public static class CapturePolicySearchFactory
    {
        public static ICapturePolicySearch Create(CapturePolicySearchType type)
        {
            return new ExchangeCapturePolicySearch();
        }
    }
}
