/*
 * An immutable pair of a message and comments, set only through the constructor; a default
 * instance of the struct has both as null.
 */
namespace TELLERA.EWS.Common
{
    public struct ResponseCodeInfo
    {
        public string Message
        {
            get
            { return _message; }
        }
        public string Comments
        {
            get
            { return _comments; }
        }
        private readonly string _message;
        private readonly string _comments;
        public ResponseCodeInfo(string message, string comments)
        {
            _message = message;
            _comments = comments;
        }
    }
}
