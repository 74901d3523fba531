/*
 * Each version owns one bit, so any set of versions packs into one value.
 */
using System;

namespace TELLERA.CapturePolicySearch
{
    [Flags]
    public enum ExchangeVersions
    {
        None = 0,
        Exchange2003 = (1 << 0),
        Exchange2007 = (1 << 1),
        Exchange2010 = (1 << 2),
        Exchange2013 = (1 << 3),
    }
}
