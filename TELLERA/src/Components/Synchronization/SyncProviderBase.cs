/*
 * Abstract base for sync providers that keeps the manager, descriptor and configuration passed to
 * Initialize and exposes them to derived classes. Validation and disposal are placeholders that do
 * nothing.
 */
namespace TELLERA.Components.Synchronization
{

  public abstract class SyncProviderBase : ISyncProvider, System.IDisposable
  {
    private ProviderConfig m_config;
    private ProviderDesc   m_desc;
    private IProviderManager m_providerManager;


    protected ProviderConfig Config
    {
      get { return m_config; }
    }

    protected IProviderManager ProviderManager
    {
      get { return m_providerManager; }
    }


    public ProviderDesc Desc
    {
      get { return m_desc; }
    }

    /// <summary>
    /// These fields stay null until Initialize runs, and the values are stored without checks.
    /// </summary>
    public virtual void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config)
    {
      m_providerManager = pm;
      m_desc = desc;
      m_config = config;
    }


    /// <summary>
    /// Returns null for every configuration unless overridden.
    /// </summary>
    public virtual string ValidateConfiguration(ProviderConfig config)
    {
      return null;
    }


    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }


    private bool _isDisposed = false;
    /// <summary>
    /// Only records the flag; overrides release their own resources.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (_isDisposed == true)
        return;

      _isDisposed = true;
    }


    ~SyncProviderBase()
    {
      this.Dispose(false);
    }
  }

}
