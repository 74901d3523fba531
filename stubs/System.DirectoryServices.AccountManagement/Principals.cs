// Stand-in for .NET's System.DirectoryServices.AccountManagement, which Mono lacks. The programs
// compile against .NET's reference assembly and load this one from bin/ (same name and version),
// so types and members stand where .NET declares them. Only the members the code calls: a user
// is found in the domain's directory over LDAP through Mono's System.DirectoryServices.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }

    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1,
        UserPrincipalName = 2,
        DistinguishedName = 3,
        Sid = 4,
        Guid = 5,
    }

    /// <summary>The store principals are looked up in: for a domain, its directory at LDAP://name.</summary>
    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name)
        {
            ContextType = contextType;
            Name = name;
        }

        public ContextType ContextType { get; private set; }
        public string Name { get; private set; }

        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        public string SamAccountName { get; set; }
        public string DistinguishedName { get; internal set; }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return SamAccountName;
        }
    }

    public class AuthenticablePrincipal : Principal
    {
        /// <summary>Whether the account is enabled (userAccountControl without ACCOUNTDISABLE), null when not known.</summary>
        public bool? Enabled { get; set; }
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        private static readonly string[] Attributes = { "sAMAccountName", "cn", "userPrincipalName", "distinguishedName", "objectSid", "objectGUID" };

        public string EmailAddress { get; set; }

        /// <summary>
        /// The user the process runs as, by its name, in the directory of the user's DNS domain:
        /// the environment's USERDNSDOMAIN, as Windows sets it at logon. Without it the user is a
        /// local account of the machine, with no address.
        /// </summary>
        public static UserPrincipal Current
        {
            get
            {
                string domain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                return domain == null ? new UserPrincipal { SamAccountName = Environment.UserName }
                    : FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.SamAccountName, Environment.UserName);
            }
        }

        /// <summary>The user whose attribute of this identity type holds the value, or null.</summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string filter = string.Format("(&(objectClass=user)({0}={1}))", Attributes[(int) identityType], identityValue);
            using (DirectoryEntry root = new DirectoryEntry("LDAP://" + context.Name))
            using (DirectorySearcher searcher = new DirectorySearcher(root, filter, new[] { "sAMAccountName", "distinguishedName", "userAccountControl", "mail" }))
            {
                SearchResult found = searcher.FindOne();
                ResultPropertyValueCollection control = found == null ? null : found.Properties["userAccountControl"];
                return found == null ? null : new UserPrincipal
                {
                    Enabled = control.Count == 0 ? (bool?) null : (Convert.ToInt32(control[0]) & 2) == 0,
                    SamAccountName = (string) found.Properties["sAMAccountName"][0],
                    DistinguishedName = (string) found.Properties["distinguishedName"][0],
                    EmailAddress = found.Properties.Contains("mail") ? (string) found.Properties["mail"][0] : null,
                };
            }
        }
    }
}
