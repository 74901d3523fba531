/*
 * Builds an And filter requiring property to lie between startDate and endDate, with both bounds
 * inclusive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public static class SearchFilterUtil
    {
        public static SearchFilter CreateSearchFilterWithDateRestriction(
            PropertyDefinitionBase property,
            DateTime startDate,
            DateTime endDate)
        {
            // If startDate is later than endDate, no item can match both conditions; an endDate at
            // midnight excludes items later that same day.
            List<SearchFilter> searchFilterCollection = new List<SearchFilter>();

            searchFilterCollection.Add(new SearchFilter.IsGreaterThanOrEqualTo(property, startDate));
            searchFilterCollection.Add(new SearchFilter.IsLessThanOrEqualTo(property, endDate));

            return new SearchFilter.SearchFilterCollection(LogicalOperator.And, searchFilterCollection.ToArray());
        }
    }
}
