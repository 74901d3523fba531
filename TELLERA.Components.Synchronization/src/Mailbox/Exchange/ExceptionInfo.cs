/*
 * Builds a little-endian binary record for one changed occurrence of a recurring event: three
 * minute-based times, a flags word, then optional subject and location blocks. The constructor
 * compares the occurrence with its series event and keeps only a subject or location that differs.
 * GetExceptionInfoStructure then derives the flags from those change markers and writes the fields
 * in a fixed order.
 */
using System;
using System.IO;
using System.Text;

using devBiz.Groupware;
using TELLERA.Components.Converters;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	public class ExceptionInfo
	{
		public Int32 StartDateTime		{ get; set; }
		public Int32 EndDateTime		{ get; set; }
		public Int32 OriginalStartDateTime		{ get; set; }
		/// <summary>
		/// Set only by SetOverrideFlags, which GetExceptionInfoStructure calls before writing it,
		/// so the flags always match the current change markers.
		/// </summary>
		private Int16 OverrideFlags		{ get; set; }
		public String Subject		{ get; set; }
		/// <summary>
		/// Written as the first of two length fields and is one more than the character count: a
		/// subject of "Lunch" gives 6 here and 5 from SubjectLength2.
		/// </summary>
		private Int16 SubjectLength		{ get { return (Int16)(SubjectLength2 + 1); } }
		public Int16 SubjectLength2
		{ 
			get 
			{
				// A subject left unset because it matched the series reads as length 0.
				if(String.IsNullOrEmpty(Subject))
					return 0;
				
				return (Int16)Subject.Length; 
			} 
		}
		public Boolean HasSubjectChanged { get; set; }
		public String Location		{ get; set; }
		private Int16 LocationLength	{ get { return (Int16)(LocationLength2 + 1); } }
		public Int16 LocationLength2
		{ 
			get 
			{
				if(String.IsNullOrEmpty(Location))
					return 0;

				return (Int16)Location.Length; 
			} 
		}
		public Boolean HasLocationChanged { get; set; }


		public ExceptionInfo(vEvent recurrenceEvent, vEvent currentEvent, vTimeZone timeZone)
		{
			this.StartDateTime			= RecurrenceExceptionStructure.ConvertLocalDateTimeToMinutes( timeZone, AppointmentInfo.ToDateTimeLocal( timeZone, currentEvent.DateTimeStart ) );
			this.EndDateTime			= RecurrenceExceptionStructure.ConvertLocalDateTimeToMinutes( timeZone, AppointmentInfo.ToDateTimeLocal( timeZone, currentEvent.DateTimeEnd ) );
			this.OriginalStartDateTime	= RecurrenceExceptionStructure.ConvertLocalDateTimeToMinutes( timeZone, AppointmentInfo.ToDateTimeLocal( timeZone, currentEvent.RecurrenceId ) );

			if( recurrenceEvent.Summary.Text != currentEvent.Summary.Text )
			{
				Subject				= currentEvent.Summary.Text;
				HasSubjectChanged	= true;
			}

			// An empty location on the occurrence never counts as a change, so HasLocationChanged
			// implies a non-empty Location; the subject check has no such guard.
			if( String.IsNullOrEmpty(currentEvent.Location.Text) == false && recurrenceEvent.Location.Text != currentEvent.Location.Text )
			{
				Location			= currentEvent.Location.Text;
				HasLocationChanged	= true;
			}
		}

		public Byte[] GetExceptionInfoStructure()
		{
			this.SetOverrideFlags();

			using( var memoryStream = new MemoryStream() )
			using( var binaryWriter = new BinaryWriter( memoryStream ) )
			{
				binaryWriter.Write( StartDateTime );
				binaryWriter.Write( EndDateTime );
				binaryWriter.Write( OriginalStartDateTime );
				binaryWriter.Write( OverrideFlags );

				// The subject block is written when the subject changed or text is present, so a
				// changed but empty subject writes its length fields; the location block needs text.
				if( HasSubjectChanged || SubjectLength2 > 0 )
				{
					binaryWriter.Write( SubjectLength );
					binaryWriter.Write( SubjectLength2 );

					// One byte per character (Windows-1252), as the length fields count characters.
					if( SubjectLength2 > 0 ) binaryWriter.Write( Encoding.GetEncoding( 1252 ).GetBytes( Subject ) );
				}

				if( LocationLength2 > 0 )
				{
					binaryWriter.Write( LocationLength );
					binaryWriter.Write( LocationLength2 );

					binaryWriter.Write( Encoding.GetEncoding( 1252 ).GetBytes( Location ) );
				}				

				// The stream is rewound and copied out while the writer is still open; the using
				// blocks dispose both only after the buffer is filled.
				Byte[] buffer = new Byte[memoryStream.Length];

				memoryStream.Position = 0;
				memoryStream.Read( buffer, 0, (Int32)memoryStream.Length );

				return buffer;
			}
		}

		private void SetOverrideFlags()
		{
			Int16 flags = 0;
			if( HasSubjectChanged ) flags |= 1;
			// A subject change adds 1 and a location change adds 16, so both together give 17.
			if( HasLocationChanged ) flags |= 16;
			
			OverrideFlags = flags;
		}
	}
}
