using System.Text;

namespace SinkMessaging
{
    /// <summary>
    /// A OrderedPushMessage message, ordered by priority, then retry flag, then request id and finally id.
    /// </summary>
    public sealed class OrderedPushMessage : System.IComparable<OrderedPushMessage>
    {
        //data message types
        private const int MESSAGE_ACTIVATE = 101;
        /// <summary>
        /// Message codes used to pick the priority below.
        /// </summary>
        private const int MESSAGE_DELIVER_PREAUTH_BLACKBERRY = 104;
        private const int MESSAGE_UPLOAD_DIAGNOSTICS = 106;

        public OrderedPushMessage(RimPushMessage pushMsg, bool retry)
        {
            m_pushMsg = pushMsg;
            m_retry = retry;
        }

        /// <summary>
        /// Returns true if this message is a retry
        /// </summary>
        public bool Retry
        {
            get { return m_retry; }
        }

        /// <summary>
        /// Return the contained PushMsg
        /// </summary>
        public RimPushMessage PushMsg
        {
            get { return m_pushMsg; }
        }

        /// <summary>
        /// Return the priority of this message (higher number is higher priority)
        /// This is not a linear priority, see ordering in CompareTo.
        /// </summary>
        public int Priority
        {
            //the priority determines the order (higher number sorts first):
            //0: unknown messages.
            //4: legacy messages and activation.
            //5: upload logs and diagnostics.
            //6: deliver pre-auth 
            get 
            {
                // Legacy messages always take priority 4, whatever their message code.
                if (m_pushMsg.IsLegacyRimMessage)
                    return 4;

                switch (m_pushMsg.Message)
                {
                    case MESSAGE_DELIVER_PREAUTH_BLACKBERRY:
                        return 6;
                    case MESSAGE_UPLOAD_DIAGNOSTICS:
                        return 5;
                    //Activate should act like a legacy message
                    case MESSAGE_ACTIVATE:
                        return 4;
                    //unknown message, don't bother
                    default:
                        return 0;
                }
            }
        }



        /// <summary>
        /// provide debug output
        /// </summary>
        /// <returns>string with the contained pushMsg and retry flag</returns>
        public override string ToString()
        {
            return ShowInfo(true);
        }

        /// <summary>
        /// Show info about this message.
        /// </summary>
        /// <param name="verbose">Whether to show verbose data</param>
        /// <returns>info about the message</returns>
        public string ShowInfo(bool verbose)
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(Retry ? "retry " : "new ");
            ret.Append(PushMsg.ShowInfo(verbose));
            return ret.ToString();
        }

        /// <summary>
        /// Compare to OrderedPushMessage
        /// 1. High priority before low priority
        /// 2. If priority equal and one is a Retry and other is not retry then the non-retry comes first
        /// 3. If both retries or both non-retries then compare on request id
        /// 4. If a request Id is zero then compare on id string
        /// </summary>
        /// <param name="other">OrderedPushMessage to compare against</param>
        /// <returns>negative, 0, or positive if this is logically before, same as, or after other</returns>
        public int CompareTo(OrderedPushMessage other)
        {
            // Other minus this, so a higher priority gives a negative result and sorts first; for
            // example priority 6 against 4 gives -2.
            int difference = other.Priority - Priority;
            if (difference != 0)
                return difference;

            bool retry = Retry;
            bool otherRetry = other.Retry;
            // At equal priority new messages come before retries.
            if (retry && !otherRetry) //retry after nonretry
                return 1;
            if (!retry && otherRetry) //nonretry before retry
                return -1;

            RimPushMessage lhsMsg = PushMsg;
            RimPushMessage rhsMsg = other.PushMsg;

            int lhsReq = lhsMsg.RequestId;
            int rhsReq = rhsMsg.RequestId;
            // Request ids are compared only when both are non-zero; otherwise the ids decide, as
            // strings.
            if (lhsReq != 0 && rhsReq != 0) //if request != 0
                return lhsReq - rhsReq;

            // Uses current-culture comparison, so the order of ids can depend on the thread's
            // culture.
            return string.Compare(lhsMsg.Id, rhsMsg.Id, System.StringComparison.CurrentCulture);
        }

        #region equality funcs

        /// <summary>
        /// Contained PushMsg must override Equals for this to work.
        /// </summary>
        /// <param name="other">object to compare to</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(object other)
        {
            // The exact type check and delegating to the inner message keep Equals and GetHashCode
            // consistent.
            if (other == null || GetType() != other.GetType())
                return false;

            OrderedPushMessage oThis = (OrderedPushMessage)other;
            return PushMsg.Equals(oThis.PushMsg);
        }

        /// <summary>
        /// Generates a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            return PushMsg.GetHashCode();
        }

        #endregion //end equality funcs

        #region Member variables

        private readonly RimPushMessage m_pushMsg;
        private readonly bool m_retry;

        #endregion
    }
}
