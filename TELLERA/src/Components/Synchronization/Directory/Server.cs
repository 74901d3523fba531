/*
 * Describes one mail server found in the directory and turns it into the legacy ExchServer3
 * transport record. Callers fill the properties and add Store objects to the stores list.
 * toTransportExchServer then copies the names, role and serial number, asks RoutingAgentCapable
 * for the sink flag and converts each store in list order. Each version check reads a prefix of
 * the serial number, and the role checks decode the integer serverRole into ExchangeRoles flags.
 * COMPARER orders servers by display name and then by distinguished name.
 */
namespace TELLERA.Components.Synchronization.Directory
{
   using System;
   using System.Collections;
   using TELLERA.Datacenter.Legacy.DirectoryService;

   public class Server : ITopology
   {
      /// <summary>
      /// Bit flags decoded from serverRole, and one server can have several of them; e.g. 0x0022 is
      /// MailboxRole plus HubTransportRole.
      /// </summary>
      [Flags]
      public enum ExchangeRoles : int {
          None                 = 0x0000,
          //E2k10 Roles
          MailboxRole         = 0x0002, //Mailbox role
          ClientAccessRole    = 0x0004, //Client access role which includes all the web services
          UnifiedMessagingRole = 0x0010, // unified messaging role
          HubTransportRole    = 0x0020, //Hub transport role
          EdgeTransportRole    = 0x0040, //Edge transport role
          UnknownEx2013Role    = 0x4000, //An exchange 2013 role that wasn't previously known
      }

      public bool isClustered
      {
         get { return this.m_isClustered; }
         set { this.m_isClustered = value; }
      }
        public string networkAddress
        {
            get { return this.m_networkAddress; }
            set { this.m_networkAddress = value; }
        }

      public string displayName
      {
         get { return this.m_displayName; }
         set { this.m_displayName = value; }
      }

      public string internalName
      {
         get { return this.m_internalName; }
         set { this.m_internalName = value; }
      }

      public string distinguishedName
      {
         get { return this.m_distinguishedName; }
         set { this.m_distinguishedName = value; }
      }

      public string legacyExchangeDN
      {
         get { return this.m_legacyExchangeDN; }
         set { this.m_legacyExchangeDN = value; }
      }

      public string adminGroupDistinguishedName
      {
         get { return this.m_adminGroupDistinguishedName; }
         set { this.m_adminGroupDistinguishedName = value; }
      }

      public string routingGroupDistinguishedName
      {
         get { return this.m_routingGroupDistinguishedName; }
         set { this.m_routingGroupDistinguishedName = value; }
      }

      public string serialNumber
      {
         get { return this.m_serialNumber; }
         set { this.m_serialNumber = value; }
      }

      /// <summary>
      /// Raw integer role bit mask as stored. exchangeRoles decodes it, and toTransportExchServer
      /// passes it through unchanged.
      /// </summary>
      public int serverRole {
           get { return this.m_role; }
           set { this.m_role = value; }
      }
      
      public ExchangeRoles exchangeRoles
      {
          // A zero or negative role gives None. Otherwise Enum.ToObject converts the integer
          // without checking it against the declared members, so bits with no named role stay in
          // the value. The result is also kept in m_exchangeRoles, and any exception here gives
          // None.
          get
          {
              try
              {
                  if (serverRole <= 0)
                  {
                      return ExchangeRoles.None;
                  }
                  this.m_exchangeRoles = (ExchangeRoles)Enum.ToObject(typeof(ExchangeRoles), serverRole);
              }
              catch(Exception)
              {
                  m_exchangeRoles = ExchangeRoles.None;
              }
              return m_exchangeRoles;
          }
      }
      
      /// <summary>
      /// True when the 0x0020 bit is set, whatever other bits are present; e.g. serverRole 0x0024
      /// gives true and 0x0004 gives false.
      /// </summary>
      public bool hasExchangeHubTransportRole
      {
          get { return (exchangeRoles & ExchangeRoles.HubTransportRole) == ExchangeRoles.HubTransportRole; }
      }

      public bool HasExchangeMailboxRole
      {
          get { return (exchangeRoles & ExchangeRoles.MailboxRole) == ExchangeRoles.MailboxRole; }
      }

      /// <summary>
      /// Servers are looked up by distinguished name, whereas Store uses its internal name.
      /// </summary>
      public string lookupName
      {
         get { return this.distinguishedName; }
      }


      /// <summary>
      /// Live list with no setter, so callers add Store objects to it directly.
      /// toTransportExchServer casts each element to Store, so an element of any other type makes
      /// the conversion throw. The initial capacity of 20 is not a limit.
      /// </summary>
      public IList stores
      {
         get { return this.m_stores; }
      }

      /// <summary>
      /// Each instance check reads m_serialNumber, so serialNumber must be set first; a null serial
      /// makes StartsWith throw NullReferenceException.
      /// </summary>
      public bool isDomino7()
      {
         return (isDomino7(m_serialNumber));
      }

      public bool isDomino8()
      {
         return (isDomino8(m_serialNumber));
      }

      public bool isE2k()
      {
         return (isE2k(m_serialNumber));
      }

      public bool isE2k7()
      {
         return (isE2k7(m_serialNumber));
      }

      public bool isE2k10()
      {
         return (isE2k10(m_serialNumber));
      }

      public bool isExchange2013()
      {
         return (isExchange2013(m_serialNumber));
      }

      /// <summary>
      /// The prefix tests ignore case using the invariant culture, so a serial beginning "VERSION
      /// 14" still counts as version 14.
      /// </summary>
      private static bool isDomino7(string serial)
      {
         return (serial.StartsWith("Domino Release 7", StringComparison.InvariantCultureIgnoreCase));
      }

      private static bool isDomino8(string serial)
      {
         return (serial.StartsWith("Domino Release 8", StringComparison.InvariantCultureIgnoreCase));
      }

      private static bool isE2k(string serial)
      {
         return (serial.StartsWith("version 6", StringComparison.InvariantCultureIgnoreCase));
      }

      private static bool isE2k7(string serial)
      {
         return (serial.StartsWith("version 8", StringComparison.InvariantCultureIgnoreCase));
      }

      private static bool isE2k10(string serial)
      {
         return (serial.StartsWith("version 14", StringComparison.InvariantCultureIgnoreCase));
      }

      private static bool isExchange2013(string serial)
      {
         return (serial.StartsWith("version 15", StringComparison.InvariantCultureIgnoreCase));
      }

      /// <summary>
      /// Serials starting with version 8, 14 or 15 are capable only when the hub transport bit is
      /// set. Otherwise version 6 and Domino 7 or 8 serials are capable and everything else is not.
      /// E.g. a "Version 14" serial with serverRole 0x0002 returns false.
      /// </summary>
      public bool RoutingAgentCapable()
      {
         if (isE2k7() || isE2k10() || isExchange2013())
         {
            return hasExchangeHubTransportRole;
        }
         else
         {
            return (isE2k() || isDomino7() || isDomino8());
         }
      }

      /// <summary>
      /// Builds a fresh transport record. The stores array is sized from the current list count and
      /// filled by position, so the stores keep their list order.
      /// </summary>
      internal ExchServer3 toTransportExchServer()
      {
         ExchServer3 aServer = new ExchServer3();
         aServer.displayName = this.m_displayName;
         aServer.internalName = this.m_internalName;
         aServer.sinkCapable = RoutingAgentCapable();
         aServer.serverRole = this.m_role;
         aServer.serverVersion = m_serialNumber;
         aServer.stores = new ExchStore2[this.m_stores.Count];
         int store = 0;
         foreach (Store aStore in this.m_stores) {
            aServer.stores[store++] = aStore.toTransportExchStore();
         }
         return (aServer);
      }

      public override string ToString()
      {
         return (this.m_displayName);
      }


      /// <summary>
      /// Sorts the servers by displayName, then by distinguishedName (for streaming backup, same displayName could occur
      /// but the server will have different DN). 
      /// </summary>
      private class ServerComparer : IComparer
      {
         #region IComparer Members
         /// <summary>
         /// Casts both arguments to Server, so comparing any other type throws
         /// InvalidCastException. Both comparisons use the current culture, so the order can vary
         /// with culture settings. A null name sorts before any non-null name.
         /// </summary>
         public int Compare(object x, object y)
         {
            Server ax = (Server)x;
            Server ay = (Server)y;

            int c = String.Compare(ax.displayName, ay.displayName, StringComparison.CurrentCulture);
            if (c == 0) {
               c = String.Compare(ax.distinguishedName, ay.distinguishedName, StringComparison.CurrentCulture);
            }
            return (c);
         }
         #endregion
      }

      /// <summary>
      /// Collection of servers sorted by display name
      /// </summary>
      public static readonly IComparer COMPARER = new ServerComparer();


      private string m_displayName = null;
      private string m_distinguishedName = null;
      private string m_internalName = null;
      private string m_legacyExchangeDN = null;
      private string m_adminGroupDistinguishedName = null;
      private string m_routingGroupDistinguishedName = null;
      private string m_serialNumber = null;
      private string m_networkAddress = null;
      private bool m_isClustered = false;
      private int m_role = 0;

      /// <summary>
      /// Holds the last decoded role set; only the exchangeRoles getter writes it.
      /// </summary>
      private ExchangeRoles m_exchangeRoles = ExchangeRoles.None;
      private IList m_stores = new ArrayList(20);
   }
}
