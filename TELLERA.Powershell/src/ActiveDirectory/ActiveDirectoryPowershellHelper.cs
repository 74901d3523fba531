/*
 * Maps case-insensitive strings onto the group category, group scope and authentication type
 * enums. Each converter lowercases its input and matches it against fixed names. When nothing
 * matches, it logs an error and throws InvalidEnumArgumentException with the raw input as the
 * message, so an unknown value never falls back to a default.
 */
using System;
using System.ComponentModel;
using log4net;

namespace TELLERA.Powershell.ActiveDirectory
{
    public class ActiveDirectoryPowershellHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static ActiveDirectoryGroupCategory ConvertToGroupCategory(string groupCategory)
        {
            // A null input throws NullReferenceException at ToLower before any logging happens.
            // Example: "Security" lowers to "security" and returns Security.
            switch (groupCategory.ToLower())
            {
                case "distribution":
                    return ActiveDirectoryGroupCategory.Distribution;
                case "security":
                    return ActiveDirectoryGroupCategory.Security;
            }

            _logger.Error("Unknown group category : " + groupCategory);
            throw new InvalidEnumArgumentException(groupCategory);
        }


        public static ActiveDirectoryGroupScope ConvertToGroupScope(string groupScope)
        {
            switch (groupScope.ToLower())
            {
                // The match is on the joined form: "DomainLocal" becomes "domainlocal" and
                // matches, while "Domain Local" with a space falls through and throws.
                case "domainlocal":
                    return ActiveDirectoryGroupScope.DomainLocal;
                case "global":
                    return ActiveDirectoryGroupScope.Global;
                case "universal":
                    return ActiveDirectoryGroupScope.Universal;
            }

            _logger.Error("Unknown group scope : " + groupScope);
            throw new InvalidEnumArgumentException(groupScope);
        }
        
        public static ActiveDirectoryAuthenticationType ConvertToAuthenticationType(string authType)
        {
            switch (authType.ToLower())
            {
                case "basic":
                    return ActiveDirectoryAuthenticationType.Basic;
                case "negotiate":
                    return ActiveDirectoryAuthenticationType.Negotiate;
            }

            _logger.Error("Unkown authentication type : " + authType);
            throw new InvalidEnumArgumentException(authType);
        }
    }

}
