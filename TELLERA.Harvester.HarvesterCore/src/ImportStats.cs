/*
 * Counts messages examined and imported during a mail scan, merges counts from other scans, and
 * turns them into report text for the base class through the FormatCounts override.
 */
using System;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
   [Serializable]
   public class ImportStats : MailScanStats, IAccumulator<ImportStats>
   {
      private int m_messagesVisited;
      public virtual int MessagesVisited
      {
         get { return m_messagesVisited; }
         set { m_messagesVisited = value; }
      }

      private int m_messagesImported;
      public virtual int MessagesImported
      {
         get { return m_messagesImported; }
         set { m_messagesImported = value; }
      }

      /// <summary>
      /// Adds the other object's Errors and both counters into this one. Status and the other base
      /// fields keep their own values.
      /// </summary>
      public void Add(ImportStats st)
      {
         Errors += st.Errors;
         MessagesVisited += st.MessagesVisited;
         MessagesImported += st.MessagesImported;
      }

      protected override string FormatCounts(System.IFormatProvider formatProvider)
      {
         return string.Format(formatProvider,
                              "examined {0:N0} messages, imported {1:N0} unique messages",
                              MessagesVisited,
                              MessagesImported);
      }
   }
}
