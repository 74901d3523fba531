/*
 * Pairs a PreservableProperty identifier with an untyped value; StubInfo keeps a sequence of
 * these. Both parts can be reassigned after construction.
 */
namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	internal class TelleraNamedPropValue
	{
		private PreservableProperty m_propId;
		private object m_value;

		public TelleraNamedPropValue(PreservableProperty propId, object value)
		{
			m_propId = propId;
			m_value = value;
		}

		public PreservableProperty PropId
		{
			get { return m_propId; }
			set { m_propId = value; }
		}

		public object Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
