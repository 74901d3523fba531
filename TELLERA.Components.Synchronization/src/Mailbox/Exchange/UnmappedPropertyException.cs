/*
 * Exception whose message is the property-set Guid and the LCID joined by a colon.
 */
#region Imports

using System;

#endregion

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	internal class UnmappedPropertyException : ApplicationException
	{
		public UnmappedPropertyException(Guid propSet, uint propLCID)
			: base(propSet + ":" + propLCID)
		{
		}
	}
}
