/*
 * Collects per-run counters for attachment stubbing on top of the common scan statistics:
 * attachments and messages stubbed, stubbed attachment bytes, messages imported, and several skip
 * reasons. Add merges another run's counters into this one. HaveInterestingData decides whether a
 * run is worth logging, and FormatCounts renders the headline numbers for the base class's report.
 */
using System;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
   [Serializable]
   public class StubbingStats : MailScanStats, IAccumulator<StubbingStats>
   {
      /// <summary>
      /// This is a double, so dividing the long byte count gives a fractional megabyte value
      /// instead of truncating: 5,767,168 / 1,048,576 = 5.5, shown as 5.5 MB.
      /// </summary>
      private const double BYTES_IN_MB = 1024 * 1024;

      private int m_attachmentsStubbed;
      public virtual int AttachmentsStubbed
      {
         get { return m_attachmentsStubbed; }
         set { m_attachmentsStubbed = value; }
      }

      private int m_messagesStubbed;
      public virtual int MessagesStubbed
      {
         get { return m_messagesStubbed; }
         set { m_messagesStubbed = value; }
      }

      private int m_messagesImported;
      public virtual int MessagesImported
      {
         get { return m_messagesImported; }
         set { m_messagesImported = value; }
      }

      private long m_stubbedAttachmentSize;
      public virtual long StubbedAttachmentSize
      {
         get { return m_stubbedAttachmentSize; }
         set { m_stubbedAttachmentSize = value; }
      }

      private int m_totalMessagesProcessed;
      public virtual int TotalMessagesProcessed
      {
         get { return m_totalMessagesProcessed; }
         set { m_totalMessagesProcessed = value; }
      }

      private int m_messagesKeptLocal;
      public virtual int MessagesSkippedUserKeptLocal
      {
         get { return m_messagesKeptLocal; }
         set { m_messagesKeptLocal = value; }
      }

      private int m_messageSkippedWrongType;
      public virtual int MessagesSkippedWrongType
      {
         get { return m_messageSkippedWrongType; }
         set { m_messageSkippedWrongType = value; }
      }

      private int m_messageSkippedSizeSmaller;
      public virtual int MessagesSkippedAttchementsSmaller
      {
         get { return m_messageSkippedSizeSmaller; }
         set { m_messageSkippedSizeSmaller = value; }
      }

      private int m_messagesSkippedUnsupportedAttachments;
      public virtual int MessagesSkippedUnsupportedAttachments
      {
         get { return m_messagesSkippedUnsupportedAttachments; }
         set { m_messagesSkippedUnsupportedAttachments = value; }
      }

      // Return true if you need to write statistics to the log file.
      public virtual bool HaveInterestingData
      {
         // True for runs that failed or completed with errors. Also true when any attachment was
         // stubbed, any message was imported or any error was counted. A run with only processed,
         // skipped or MessagesStubbed counts is not interesting.
         get { return Status == MailScanStatus.CompletedWithErrors
                   || Status == MailScanStatus.Failure
                   || AttachmentsStubbed > 0
                   || MessagesImported > 0
                   || Errors > 0; }
      }

      /// <summary>
      /// Adds every counter of this class plus the base Errors. Status is not merged, so the
      /// accumulator keeps its own.
      /// </summary>
      public void Add(StubbingStats st)
      {
         Errors += st.Errors;
         MessagesImported += st.MessagesImported;
         MessagesStubbed += st.MessagesStubbed;
         AttachmentsStubbed += st.AttachmentsStubbed;
         StubbedAttachmentSize += st.StubbedAttachmentSize;
         TotalMessagesProcessed += st.TotalMessagesProcessed;
         MessagesSkippedUserKeptLocal += st.MessagesSkippedUserKeptLocal;
         MessagesSkippedWrongType += st.MessagesSkippedWrongType;
         MessagesSkippedAttchementsSmaller += st.MessagesSkippedAttchementsSmaller;
         MessagesSkippedUnsupportedAttachments += st.MessagesSkippedUnsupportedAttachments;
      }

      /// <summary>
      /// Reports only four counters; the processed and skipped counts do not appear in the text.
      /// </summary>
      protected override string FormatCounts(System.IFormatProvider formatProvider)
      {
         return string.Format(formatProvider,
                              "stubbed {0:N0} attachments ({1:F1} MB) in {2:N0} messages; sent {3:N0} messages to datacenter",
                              AttachmentsStubbed,
                              StubbedAttachmentSize / BYTES_IN_MB,
                              MessagesStubbed,
                              MessagesImported);
      }
   }
}
