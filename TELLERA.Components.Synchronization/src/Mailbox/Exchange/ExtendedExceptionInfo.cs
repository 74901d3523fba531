/*
 * Writes a second binary record for the same changed occurrence, taking its times and changed text
 * from the ExceptionInfo passed at construction. Text here is UTF-16 with a single character-count
 * length, unlike the single-byte text and paired lengths of ExceptionInfo. When neither subject
 * nor location changed, the record is only the four-byte leading reserved size.
 */
using System;
using System.IO;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	public class ExtendedExceptionInfo
	{
		private readonly ExceptionInfo m_exceptionInfo;

		/// <summary>
		/// Always 0 and written as a four-byte size of an empty reserved block;
		/// ReservedBlockEE2Size works the same way.
		/// </summary>
		public Int32 ReservedBlockEE1Size	{ get { return 0; } }
		public Int32 StartDateTime			{ get; set; }
		public Int32 EndDateTime			{ get; set; }
		public Int32 OriginalStartDateTime	{ get; set; }
		public Int16 SubjectLength			{ get; set; }
		public String Subject				{ get; set; }
		public Int16 LocationLength			{ get; set; }
		public String Location				{ get; set; }
		public Int32 ReservedBlockEE2Size	{ get { return 0; } }


		public ExtendedExceptionInfo(ExceptionInfo exceptionInfo)
		{
			m_exceptionInfo = exceptionInfo;

			StartDateTime			= m_exceptionInfo.StartDateTime;
			EndDateTime				= m_exceptionInfo.EndDateTime;
			OriginalStartDateTime	= m_exceptionInfo.OriginalStartDateTime;

			if( m_exceptionInfo.HasSubjectChanged )
			{
				Subject			= m_exceptionInfo.Subject;
				// The length counts characters, not bytes: "Lunch" writes 5 here, followed by 10
				// bytes of UTF-16.
				SubjectLength	= m_exceptionInfo.SubjectLength2;
			}

			if( m_exceptionInfo.HasLocationChanged )
			{
				Location		= m_exceptionInfo.Location;
				LocationLength	= m_exceptionInfo.LocationLength2;
			}
		}

		public Byte[] GetExtendedExceptionInfoStructure()
		{
			using( var memoryStream = new MemoryStream() )
			using( var binaryWriter = new BinaryWriter( memoryStream ) )
			{
				binaryWriter.Write( ReservedBlockEE1Size );

				// The times are repeated only when a text block follows, so a record with no
				// changes is just 4 bytes.
				if( m_exceptionInfo.HasSubjectChanged || m_exceptionInfo.HasLocationChanged )
				{
					binaryWriter.Write( StartDateTime );
					binaryWriter.Write( EndDateTime );
					binaryWriter.Write( OriginalStartDateTime );
				}

				if( m_exceptionInfo.HasSubjectChanged )
				{
					binaryWriter.Write( SubjectLength );
					UnicodeEncoding unicode = new UnicodeEncoding();
					binaryWriter.Write( unicode.GetBytes( Subject ) );
				}

				if( m_exceptionInfo.HasLocationChanged )
				{
					binaryWriter.Write( LocationLength );
					UnicodeEncoding unicode = new UnicodeEncoding();
					binaryWriter.Write( unicode.GetBytes( Location ) );
				}

				// The closing reserved size pairs with the times block; a subject-only change of
				// "Lunch" gives 4 + 12 + 2 + 10 + 4 = 32 bytes.
				if( m_exceptionInfo.HasSubjectChanged || m_exceptionInfo.HasLocationChanged )
				{
					binaryWriter.Write( ReservedBlockEE2Size );
				}

				Byte[] buffer = new Byte[memoryStream.Length];

				memoryStream.Position = 0;
				memoryStream.Read( buffer, 0, (Int32)memoryStream.Length );

				return buffer;
			}
		}
	}
}
