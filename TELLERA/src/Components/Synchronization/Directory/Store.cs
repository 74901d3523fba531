/*
 * Holds the directory names of one mailbox store and converts them to the legacy ExchStore2 record
 * that Server.toTransportExchServer places in its stores array.
 */
namespace TELLERA.Components.Synchronization.Directory
{
   using TELLERA.Datacenter.Legacy.DirectoryService;

   public class Store : ITopology
   {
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

      public string homeServerDistinguishedName
      {
         get { return this.m_homeServerDistinguishedName; }
         set { this.m_homeServerDistinguishedName = value; }
      }

      /// <summary>
      /// Stores are looked up by internal name, while Server uses its distinguished name.
      /// </summary>
      public string lookupName
      {
         get { return this.internalName; }
      }

      /// <summary>
      /// Copies just the two names. legacyExchangeDN and the home server and store distinguished
      /// names are not carried into the record.
      /// </summary>
      internal ExchStore2 toTransportExchStore()
      {
         return (new ExchStore2() {
            displayName = this.m_displayName,
            internalName = this.m_internalName
         });
      }

      public override string ToString()
      {
         return (this.m_displayName);
      }



      private string m_displayName = null;
      private string m_internalName = null;
      private string m_distinguishedName = null;
      private string m_legacyExchangeDN = null;
      private string m_homeServerDistinguishedName = null;
   }
}
