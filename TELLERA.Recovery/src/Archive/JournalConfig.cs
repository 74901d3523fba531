/*
 * Holds one journal choice: the item it applies to, the setting, and the target user when journals
 * go to a mailbox. ToString gives the text shown for the choice, and CopyFrom and Clone duplicate
 * the three fields.
 */
using System;

namespace TELLERA.Recovery.Archive
{
  /// <summary>
  /// This class saves what item has journal setting, and where to save the journals'.
  /// </summary>
	public class JournalConfig : ICloneable
  {
    #region members
    private object m_item;
    private JournalSetting m_setting;
    private MailUser m_target;
    #endregion

    public JournalConfig(object item, JournalSetting setting, MailUser target)
    {
      m_item = item;
      m_setting = setting;
      m_target = target;
    }

    public JournalSetting Setting
    {
      get { return m_setting; }
      set { m_setting = value; }
    }

    public MailUser Target
    {
      get { return m_target; }
      set { m_target = value; }
    }

    public object Item
    {
      get { return m_item; }
      set { m_item = value; }
    }

    #region object implementation
    public override string ToString()
    {
      switch (m_setting)
      {
        case JournalSetting.Mailbox:
          return m_target.AccountDisplayName;
        case JournalSetting.None:
          return "<none>";
        case JournalSetting.Inherit:
        default:
          return string.Empty;
      }
    }
    #endregion
    #region ICloneable Member
    /// <summary>
    /// Overwrites this instance in place and returns it, so calls can be chained.
    /// </summary>
    public JournalConfig CopyFrom(JournalConfig from)
    {
      m_setting = from.m_setting;
      m_item = from.m_item;
      m_target = from.m_target;
      return this;
    }

    public object Clone()
    {
      // Shallow copy: the new config shares the same item and target objects.
      return new JournalConfig(m_item, m_setting, m_target);
    }
    #endregion
  }
}
