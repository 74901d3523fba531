/*
 * Abstract base for mail scan sessions, generic over item type and a state class. The constructor
 * creates an event handler list and a service container, and Dispose releases them. Derived
 * classes register and raise keyed events and publish services, which callers read through
 * GetService. The explicit IMailScanSession members forward to protected hooks and abstract
 * methods. LoadSessionState checks the untyped state against TSessionState before handing it on.
 * Both containers are set to null on disposal, so the event and service members must not be used
 * after Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace TELLERA.Components.Synchronization.MailScan
{
  public abstract class MailScanSessionBase<TItem, TSessionState> : IMailScanSession<TItem>, System.IServiceProvider, System.IDisposable
      where TSessionState : class, IMailScanSessionState
  {
    #region Dispose Pattern

    /// <summary>
    /// Makes a second Dispose call return before releasing anything again.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// Stores delegates per key object, and handlers added under the same key are combined.
    /// </summary>
    private System.ComponentModel.EventHandlerList _events;

    private System.ComponentModel.Design.ServiceContainer _serviceContainer;


    protected MailScanSessionBase()
    {
      _isDisposed = false;
      _events = new System.ComponentModel.EventHandlerList();
      _serviceContainer = new System.ComponentModel.Design.ServiceContainer();
    }

    public virtual void Dispose()
    {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// When isDisposing is true (called from Dispose), the managed containers are disposed and
    /// cleared. When it is false (called from the finalizer), they are skipped. The flag is set in
    /// both cases.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (_isDisposed == true)
        return;

      if (isDisposing == true)
      {
        if (_events != null)
        {
          _events.Dispose();
          _events = null;
        }

        if (_serviceContainer != null)
        {
          _serviceContainer.Dispose();
          _serviceContainer = null;
        }
      }

      _isDisposed = true;
    }

    ~MailScanSessionBase()
    {
      #region Occurs When Garbage Collection Occurs

      this.Dispose(false);

      #endregion
    }

    #endregion


    #region Public Properties

    public System.Type SessionStateType
    {
      get { return typeof(TSessionState); }
    }

    #endregion


    #region Service Retrieval

    /// <summary>
    /// Returns null when no service is registered for the type.
    /// </summary>
    public object GetService(Type serviceType)
    {
      return _serviceContainer.GetService(serviceType);
    }

    #endregion


    #region Event Registration / Deregistration

    /// <summary>
    /// EventHandlerList combines handlers under one key, so adding the same handler twice makes it
    /// run twice per RaiseEvent.
    /// </summary>
    protected void AddEventHandler<TEventArgs>(object eventKey,
        EventHandler<TEventArgs> handler)
        where TEventArgs : EventArgs
    {
      #region Validate Paramters

      if (eventKey == null)
        throw new ArgumentNullException("eventKey");

      if (handler == null)
        throw new ArgumentNullException("handler");

      #endregion

      _events.AddHandler(eventKey, handler);
    }


    protected void RemoveEventHandler<TEventArgs>(object eventKey,
      EventHandler<TEventArgs> handler)
      where TEventArgs : EventArgs
    {
      #region Validate Paramters

      if (eventKey == null)
        throw new ArgumentNullException("eventKey");

      if (handler == null)
        throw new ArgumentNullException("handler");

      #endregion

      _events.RemoveHandler(eventKey, handler);
    }


    /// <summary>
    /// The "as" cast yields null when the key has no handlers or they were registered with a
    /// different TEventArgs, and then nothing runs. Handlers run synchronously with this as sender,
    /// and any exception they throw reaches the caller.
    /// </summary>
    protected void RaiseEvent<TEventArgs>(object eventKey, TEventArgs e) where TEventArgs : EventArgs
    {
      #region Validate Paramters

      if (eventKey == null)
        throw new ArgumentNullException("eventKey");

      if (e == null)
        throw new ArgumentNullException("e");

      #endregion

      EventHandler<TEventArgs> handler = _events[eventKey] as EventHandler<TEventArgs>;

      if (handler != null)
        handler(this, e);
    }

    #endregion


    #region Service Publication

    /// <summary>
    /// ServiceContainer throws ArgumentException if the type is already registered, so call
    /// RemoveService before replacing a service.
    /// </summary>
    protected void AddService(Type serviceType, object serviceInstance)
    {
      #region Validate Paramters

      if (serviceType == null)
        throw new ArgumentNullException("serviceType");

      if (serviceInstance == null)
        throw new ArgumentNullException("serviceInstance");

      #endregion

      _serviceContainer.AddService(serviceType, serviceInstance);
    }

    protected void RemoveService(Type serviceType)
    {
      #region Validate Paramters

      if (serviceType == null)
        throw new ArgumentNullException("serviceType");

      #endregion

      _serviceContainer.RemoveService(serviceType);
    }

    #endregion


    #region Thread Notification Methods

    /// <summary>
    /// No-op hooks that the interface members call; derived classes override them for work at
    /// thread setup and teardown.
    /// </summary>
    protected virtual void ThreadInitialize()
    {
    }

    protected virtual void ThreadUninitialize()
    {
    }

    #endregion


    #region IMailScanSession Implementation

    IMailScanSessionState IMailScanSession<TItem>.SaveSessionState()
    {
      return this.SaveSessionState();
    }

    /// <summary>
    /// A null state is passed on as null. A non-null state of another type throws, so the typed
    /// LoadSessionState only ever gets null or a TSessionState.
    /// </summary>
    void IMailScanSession<TItem>.LoadSessionState(IMailScanSessionState state)
    {
      TSessionState sessionState = default(TSessionState);

      if (state != null)
      {
        sessionState = state as TSessionState;

        if (sessionState == null)
          throw new InvalidOperationException("Mail scan session state is not the expected type.");
      }

      this.LoadSessionState(sessionState);
    }

    void IMailScanSession<TItem>.ThreadInitialize()
    {
      this.ThreadInitialize();
    }

    void IMailScanSession<TItem>.ThreadUninitialize()
    {
      this.ThreadUninitialize();
    }

    #endregion


    #region IMailScanSession Abstract Method Task-Implementations

    public abstract System.Collections.Generic.IEnumerable<TItem> GetItems();


    /// <summary>
    /// Returns the state that a later LoadSessionState call receives to restore the session.
    /// </summary>
    public abstract TSessionState SaveSessionState();


    public abstract void LoadSessionState(TSessionState state);

    #endregion
  }

}
