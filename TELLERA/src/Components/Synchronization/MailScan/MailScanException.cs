/*
 * An exception type derived from ApplicationException, whose constructors pass message and inner
 * exception to the base.
 */
namespace TELLERA.Components.Synchronization.MailScan
{

  public class MailScanException : System.ApplicationException
  {
    public MailScanException()
      : base()
    {
    }


    public MailScanException(string message)
      : base(message)
    {
    }


    public MailScanException(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }
  }

}
