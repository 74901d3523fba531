namespace MessageServer
{
    /// <summary>
    /// Thrown when a received message cannot be accepted.
    /// </summary>
    internal class InvalidMessageException : System.ApplicationException
    {
        /// <summary>
        /// Base constructor, defers to the ApplicationException errorMessage constructor.
        /// </summary>
        public InvalidMessageException(string msg) : base(msg) {}
    }
}
