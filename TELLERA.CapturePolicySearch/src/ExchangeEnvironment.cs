/*
 * Names seven environment kinds, four for a single Exchange version and three mixed, as plain
 * sequential values with no flags.
 */
namespace TELLERA.CapturePolicySearch
{
    public enum ExchangeEnvironment
    {
        Exchange2003Only,
        Exchange2007Only,
        Exchange2010Only,
        Exchange2013Only,
        MixedExchangeEnvironmentWithExchange2003,
        MixedExchangeEnvironmentWithExchange2007AndAboveOnly,
        MixedExchangeEnvironmentWithExchange2010AndAboveOnly,
    }
}
