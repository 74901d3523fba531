/*
 * Exception type pairing a message with the inner exception that caused it, derived from
 * ApplicationException.
 */
using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    public class MapiConnectionException : System.ApplicationException
    {
        /// <summary>
        /// Both arguments pass unchanged to the base constructor.
        /// </summary>
        public MapiConnectionException(string message, Exception innerException)
            : base(message, innerException)
        { 
        
        }
    }
}
