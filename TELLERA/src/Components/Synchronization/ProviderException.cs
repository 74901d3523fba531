/*
 * An exception type derived from ApplicationException, with constructors that pass message and
 * inner exception to the base.
 */
using System;

namespace TELLERA.Components.Synchronization
{
  public class ProviderException : System.ApplicationException
  {
    public ProviderException()
      : base()
    {
    }


    public ProviderException(string message)
      : base(message)
    {
    }


    public ProviderException(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }
  }

}
