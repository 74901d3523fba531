/*
 * Expands Active Directory distribution lists into their member entries. Results are returned
 * lazily, so each LDAP search runs only when the caller enumerates. A dynamic list is expanded by
 * running the list's own stored filter as a subtree search from the default naming context. A
 * regular list goes through GetDistributionListMembers, which builds the search root and two DN
 * sets and passes them to GetUsersRecursively. That method walks nested groups depth-first through
 * GetMembers and yields each user or contact once.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using log4net;

namespace TELLERA.Components.ActiveDirectory
{
    public static class DistributionListMemberFinder
    {
        /// <summary>
        /// Yields the entries matched by the filter stored in the list's msExchDynamicDLFilter
        /// attribute, loading only mail; the search runs when enumeration starts, not when this
        /// method is called.
        /// </summary>
        public static IEnumerable<SearchResult> GetDynamicDLMembers(SearchResult result)
        {
            string searchRoot = "LDAP://" + GeneralADHelper.GetDefaultNamingContextPerRootDSE();
            string filter = GeneralADHelper.ReadSingleValuedPropAsString(result, "msExchDynamicDLFilter");
            m_logger.Debug(string.Format("Going to expand Dynamic DList with RootURL: {0}, filter: {1}", searchRoot, filter));

            DirectoryEntry searchers = new DirectoryEntry(searchRoot);
            searchers.AuthenticationType = GeneralADHelper.DEFAULT_AUTH_TYPE;

            using(DirectorySearcher searcher = 
                new DirectorySearcher(
                    searchers, 
                    filter, 
                    new string[] {"mail"}, 
                    SearchScope.Subtree))
            {
                // Setting a page size makes FindAll page through the results, so lists larger than
                // the server's per-query limit still come back whole.
                searcher.PageSize = GeneralADHelper.DEFAULT_PAGE_SIZE;
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult r in results)
                    {
                        yield return r;
                    }
                }
            }
        }

        private static readonly ILog m_logger = LogManager.GetLogger(typeof (DistributionListMemberFinder));

        /// <summary>
        /// Only the group's DN is read from dListResult. The two sets created here are shared by
        /// every level of the recursion for this call.
        /// </summary>
        public static IEnumerable<SearchResult> GetDistributionListMembers(SearchResult dListResult, string[] propertiesToLoad)
        {
            string groupDn = GeneralADHelper.ReadSingleValuedPropAsString(dListResult, "distinguishedname");

            string rootURL = "LDAP://" + GeneralADHelper.GetDefaultNamingContextPerRootDSE();
            DirectoryEntry searchRoot = new DirectoryEntry(rootURL);
            searchRoot.AuthenticationType = GeneralADHelper.DEFAULT_AUTH_TYPE;

            HashSet<string> searchedGroups = new HashSet<string>();
            HashSet<string> searchedUsers = new HashSet<string>();

            m_logger.Debug("Going to recursively expand regular Distribution list with RootURL: " + rootURL + ", DListDN: " + groupDn);
            return GetUsersRecursively(searchRoot, groupDn, searchedGroups, searchedUsers, propertiesToLoad);
        }

        /// <summary>
        /// Members of nested groups come first, depth-first, then the group's direct users, then
        /// its direct contacts. Example: if group A holds group B and user U, and B also holds U,
        /// then U is yielded while B is expanded and skipped when A's own users are listed.
        /// </summary>
        private static IEnumerable<SearchResult> GetUsersRecursively(DirectoryEntry searchRoot, string groupDn, HashSet<string> searchedGroups, HashSet<string> searchedUsers, string[] propertiesToLoad)
        {
            foreach (SearchResult r in GetMembers(searchRoot, groupDn, "group", propertiesToLoad))
            {
                string nestedGroupDn = GeneralADHelper.ReadSingleValuedPropAsString(r, "distinguishedname");
                // DNs are compared lowercased so that case differences do not defeat the check.
                // Skipping groups already expanded keeps cycles between nested groups from
                // recursing forever.
                if (!string.IsNullOrEmpty(nestedGroupDn) && !searchedGroups.Contains(nestedGroupDn.ToLower()))
                {
                    searchedGroups.Add(nestedGroupDn.ToLower());
                    foreach (SearchResult nestedUserResult in GetUsersRecursively(searchRoot, nestedGroupDn, searchedGroups, searchedUsers, propertiesToLoad))
                    {
                        yield return nestedUserResult;
                    }
                }
            }

            foreach (SearchResult r in GetMembers(searchRoot, groupDn, "user", propertiesToLoad))
            {
                string userDN = GeneralADHelper.ReadSingleValuedPropAsString(r, "distinguishedname");
                // Users and contacts share one set, so each entry is yielded at most once per
                // call, however many groups list it.
                if (!string.IsNullOrEmpty(userDN) && !searchedUsers.Contains(userDN.ToLower()))
                {
                    searchedUsers.Add(userDN.ToLower());
                    yield return r;
                }
            }
            foreach (SearchResult r in GetMembers(searchRoot, groupDn, "contact", propertiesToLoad))
            {
                string contractDN = GeneralADHelper.ReadSingleValuedPropAsString(r, "distinguishedname");
                if (!string.IsNullOrEmpty(contractDN) && !searchedUsers.Contains(contractDN.ToLower()))
                {
                    searchedUsers.Add(contractDN.ToLower());
                    yield return r;
                }
            }
        }

        private static IEnumerable<SearchResult> GetMembers(DirectoryEntry searchRoot, 
                                        string groupDn, string objectClass, string[] properties)
        {
            using (DirectorySearcher searcher = new DirectorySearcher(searchRoot))
            {
                // memberOf matches only direct members, so nesting is handled by the recursion
                // above. Entries without mail or a DN are excluded by the filter itself.
                searcher.Filter = "(&(objectClass=" + objectClass + ")(memberOf=" + EscapeFilterValue(groupDn) + ")(mail=*)(distinguishedName=*))";
                searcher.PropertiesToLoad.Clear();
                searcher.PropertiesToLoad.AddRange(properties);
                searcher.PageSize = GeneralADHelper.DEFAULT_PAGE_SIZE;
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult r in results)
                    {
                        yield return r;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the characters that have meaning in an LDAP filter with a backslash and two hex
        /// digits. For example, CN=Sales (EU),DC=x becomes CN=Sales \28EU\29,DC=x and cannot change
        /// the filter's structure. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
    }
}
