/*
 * Holds the replication settings taken from a ReplicationStateDataMessage (version, address, user
 * names) together with a caller-supplied unique id, and rewrites mail addresses so they route
 * through that address. Users are kept twice: as ReplicationUser objects, and as a lazily built
 * list of names that the serializer persists in their place.
 */
using System;
using System.Collections.Generic;
using log4net;


namespace SinkMessaging.Client
{
  [SerializableAttribute()]
  public class RedirectorConfigSet
  {

    public RedirectorConfigSet()
    {
      m_userList = new List<ReplicationUser>();
    }
    /// <summary>
    /// Copies version and address from the message and wraps each user string in its own
    /// ReplicationUser; duplicate names stay as separate entries.
    /// </summary>
    public RedirectorConfigSet(SinkMessaging.ValderaMessages.ReplicationStateDataMessage data, string uniqueId)
    {
      m_version = data.Version;
      m_address = data.Address;
      m_uniqueId = uniqueId;
      m_userList = new List<ReplicationUser>();
      foreach (string user in data.Users)
      {
        m_userList.Add(new ReplicationUser(user));
      }
    }

    [TELLERA.Components.Serialization.SerializerPersistence
      (TELLERA.Components.Serialization.SerializerPersistenceMode.Hidden)]
    public List<ReplicationUser> ReplicationUsers
    {
      get { return m_userList; }
      set { m_userList = value; }
    }
    [TELLERA.Components.Serialization.SerializerPersistence
      (TELLERA.Components.Serialization.SerializerPersistenceMode.Content)]
    public List<string> Users
    {
      // Built once from m_userList on first read and then cached, so users added to
      // ReplicationUsers afterwards do not appear here unless the setter replaces this list.
      get
      {
        if (m_userStringList == null)
        {
          m_userStringList = new List<string>();
          if (m_userList != null)
          {
            foreach (ReplicationUser user in m_userList)
            {
              m_userStringList.Add(user.Name);
            }
          }
        }
        return m_userStringList;
      }
      set
      {
        m_userStringList = value;
      }
    }
    public string UniqueId
    {
      get
      {
        return m_uniqueId;
      }
      set
      {
        m_uniqueId = value;
      }
    }

    public string Address
    {
      get
      {
        return m_address;
      }
      set
      {
        m_address = value;
      }
    }

    public int Version
    {
      get
      {
        return m_version;
      }
      set
      {
        m_version = value;
      }
    }

    private int m_version;
    private string m_address;
    private string m_uniqueId;
    private List<ReplicationUser> m_userList;
    private List<string> m_userStringList;

    /// <summary>
    /// Replaces every "@" in the given address and appends "@" plus the stored address; for example
    /// "a@b" with Address "relay" becomes "a__m1at__b@relay", and with a null Address it becomes
    /// "a__m1at__b@".
    /// </summary>
    public string CreateReplicationAddress(string address)
    {
      string replicationAddress = address.Replace("@", "__m1at__");
      replicationAddress += "@" + m_address;
      return replicationAddress;
    }

    /// <summary>
    /// Same scheme with a different marker, so the two forms of one address differ: "a@b" with
    /// Address "relay" becomes "a__m1from__b@relay".
    /// </summary>
    public string CreateReplicationFromAddress(string address)
    {
      string replicationAddress = address.Replace("@", "__m1from__");
      replicationAddress += "@" + m_address;
      return replicationAddress;
    }
  }
  [SerializableAttribute()]
  public class ReplicationUser
  {
    public ReplicationUser()
    {
    }

    public ReplicationUser(string user)
    {
      m_user = user;
    }

    public string Name
    {
      get { return m_user; }
      set { m_user = value; }
    }
    private string m_user;
  }
}
