/*
 * An exception type derived from ApplicationException, with the three usual constructors that pass
 * message and inner exception to the base.
 */
namespace TELLERA.Components.Synchronization.MailScan
{

  public class MailScanConnectionException : System.ApplicationException
  {
    public MailScanConnectionException()
      : base()
    {
    }


    public MailScanConnectionException(string message)
      : base(message)
    {
    }


    public MailScanConnectionException(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }
  }

}
