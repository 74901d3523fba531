/*
 * Identifies a mailbox folder in one of two ways: by a well-known FolderType through the shared
 * static instances, or by name through factories for user-defined, hierarchy-created and unique-id
 * folders. Equality and hashing rest on the type, and also on the name for unique-id and
 * user-defined folders.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
   using System;

   public class Folder : IEquatable<Folder>
   {
      /// <summary>
      /// For these shared instances, Name is the enum member name; e.g. Inbox reports "Inbox".
      /// </summary>
      public static readonly Folder Inbox = new Folder(FolderType.Inbox);
      public static readonly Folder Trash = new Folder(FolderType.Trash);
      public static readonly Folder SentItems = new Folder(FolderType.SentItems);
      public static readonly Folder Drafts = new Folder(FolderType.Drafts);
      public static readonly Folder Outbox = new Folder(FolderType.Outbox);

      private FolderType m_type;
      private FolderType m_actingType;
      private string m_name;
      private string m_parent;
      
      private Folder(FolderType type)
      {
          // Ignore ActingFolder type by default
          m_type = type;
          m_actingType = type;
          m_name = null;
      }

      private Folder(FolderType type, string name)
      {
         // Ignore ActingFolder type by default
         m_type = type;
         m_actingType = type;
         m_name = name;
      }

      private Folder(FolderType type, string name, string parent)
      {
          m_type = type;
          m_actingType = type;
          m_name = name;
          m_parent = parent;
      }

      /// <summary>
      /// The only constructor where the acting type can differ from the real type;
      /// CreateUserDefinedFolder reaches it.
      /// </summary>
      private Folder(FolderType type, string name, FolderType actingType)
      {
          m_type = type;
          m_name = name;
          m_actingType = actingType;
      }

      public static Folder CreateUserDefinedFolder(string id, FolderType actingType)
      {
          return new Folder(FolderType.UserDefined, id, actingType);
      }

      /// <summary>
      /// The argument order differs from the constructor's: parent comes first here and id second.
      /// </summary>
      public static Folder CreateHierarchyDefinedFolder(string parent, string id)
      {
          return new Folder(FolderType.HierarchyCreated, id, parent);
      }

      public static Folder CreateUniqueIdFolder(string entryId)
      {
         return (new Folder(FolderType.UniqueId, entryId));
      }

      public FolderType FolderType
      {
         get { return m_type; }
      }

      //This is useful only for Outlook, where different CLSIDs can be used to access items
      public FolderType ActingFolderType
      {
          get { return m_actingType; }
      }

      /// <summary>
      /// Named types return the stored name, which may be null, and every other type returns its
      /// enum member name.
      /// </summary>
      public string Name
      {
         get
         {
            string name;
            switch (m_type)
            {
               case FolderType.UserDefined:
               case FolderType.UniqueId:
               case FolderType.HierarchyCreated:
                  name = m_name;
                  break;
               default:
                  name = m_type.ToString();
                  break;
            }
            return (name);
         }
      }

      public override string ToString()
      {
         return (this.Name);
      }

      public string Parent
      {
          get { return m_parent; }
          set { m_parent = value; }
      }

      /// <summary>
      /// Any non-Folder, including null, is unequal.
      /// </summary>
      public override bool Equals(object obj)
      {
          if (!(obj is Folder))
          {
              return false;
          }

          return Equals((Folder)obj);
      }

      /// <summary>
      /// Adds the name's hash for exactly the two types whose names Equals compares, so equal
      /// folders always get equal hash codes.
      /// </summary>
      public override int GetHashCode()
      {
          int hashCode = m_type.GetHashCode();
          if (m_type == FolderType.UniqueId || m_type == FolderType.UserDefined)
              hashCode += m_name.GetHashCode();

          return hashCode;
      }

      /// <summary>
      /// Names matter only for UniqueId and UserDefined. Two HierarchyCreated folders are equal
      /// whatever their names and parents, and ActingFolderType is never compared.
      /// </summary>
      public bool Equals(Folder other)
      {
          if (m_type != other.m_type)
              return false;

          if (m_type == FolderType.UniqueId || m_type == FolderType.UserDefined)
              return m_name == other.m_name;

          return true;
      }
   }
}
