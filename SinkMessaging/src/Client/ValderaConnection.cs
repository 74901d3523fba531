/*
 * Keeps one client connection to a remote VALDERA peer on a dedicated thread: it connects with
 * retries, waits for a greeting, answers with SinkInfo, then dispatches incoming messages to
 * handlers that drive two state machines, m_state for rewrite state and m_replicationState for
 * replication state, and hand the data to ConfigManager. A handler that returns false, or a
 * receive that returns null, leads to a disconnect, a one-minute pause and a fresh connection
 * attempt. A single one-shot timer bounds the waits for the greeting and for state data, and its
 * callback and message dispatch both run under m_connectionLock. Create starts the thread,
 * Terminate stops it, and CheckConnectionState is polled from outside to ping the peer.
 */
using System;
using System.Threading;

using System.Security;

using log4net;
using SinkMessaging.ValderaMessages;

namespace SinkMessaging.Client
{
  public class ValderaConnection : MessageClient, IDisposable
  {
    protected const uint VALDERA_PROTOCOL_VERSION = 2;

    protected static readonly TimeSpan INITIAL_CONNECTION_RETRY_TIMEOUT = TimeSpan.FromMinutes(1);
    protected static readonly TimeSpan MAX_CONNECTION_RETRY_TIMEOUT = TimeSpan.FromMinutes(15);
    protected static readonly TimeSpan GREETING_TIMEOUT = TimeSpan.FromMinutes(1);
    protected static readonly TimeSpan STATUS_DATA_TIMEOUT = TimeSpan.FromSeconds(30);
    /// <summary>
    /// One day; CheckConnectionState reports failure once a connection attempt has gone this long
    /// without a completed greeting.
    /// </summary>
    protected static readonly TimeSpan CONNECTION_DROP_TIMEOUT = TimeSpan.FromDays(1);

    /// <summary>
    /// Set by Terminate before it interrupts the thread; volatile so the connection thread sees the
    /// change at its next check in WaitForTerminate or Run.
    /// </summary>
    private volatile bool m_threadTerminating = false;

    private ILog m_logger = LogManager.GetLogger(typeof(ValderaConnection));

    /// <summary>
    /// Order matters: IsConnectionActive tests with &gt;=, so every value from Active onward counts
    /// as active while NotConnected (-1) and Connected (0) do not; inserting a value before Active
    /// would change that test.
    /// </summary>
    private enum ConnectionState
    {
      NotConnected = -1,
      Connected,
      Active,
      AwaitingRewriteData,
      VALDERAUnconnected,
      AwaitingReplicationData
    };

    /// <summary>
    /// Passed as the state object of the one Timer and updated in place by SetTimer and
    /// CancelTimer, so the callback sees whichever wait was armed last.
    /// </summary>
    private class TimerContext
    {
      private string m_description = null;
      public string Description
      {
        get { return m_description; }
        set { m_description = value; }
      }
      public ConnectionState State
      {
        get { return m_state; }
        set { m_state = value; }
      }
      private ConnectionState m_state = ConnectionState.NotConnected;
    }

    /// <summary>
    /// Held while connecting, while dispatching each message and in the timer callback, so state
    /// changes from the receive thread and the timer thread do not interleave.
    /// </summary>
    private object m_connectionLock = new object();
    private object m_timerLock = new object();

    private ValderaInfo m_info;

    private ConnectionState m_state = ConnectionState.NotConnected;
    private ConnectionState m_replicationState = ConnectionState.NotConnected;

    private ConfigManager m_configManager;

    private Timer m_timer;
    private TimerContext m_timerContext = new TimerContext();
    private Thread m_connectionThread;

    private DateTime m_connectionStartTime = DateTime.MinValue;

    internal ValderaConnection(ConfigManager configManager, ValderaInfo info)
    {
      // Created disarmed; SetTimer arms it as a one-shot for each wait.
      m_timer = new Timer(this.TimerExpired, m_timerContext, Timeout.Infinite, Timeout.Infinite);

      m_connectionThread = new Thread(this.Run);
      m_info = info;
      m_configManager = configManager;
    }

    internal ValderaInfo ValderaInfo
    {
      get { return m_info; }
    }

    /// <summary>
    /// Only one wait can be pending: arming a new one replaces the previous description, state and
    /// due time, so if a rewrite data wait and a replication data wait overlap, only the later one
    /// can fire.
    /// </summary>
    private void SetTimer(string description, ConnectionState timerState, TimeSpan duration)
    {
      lock (m_timerLock)
      {
        if (m_timerContext.Description != null)
        {
          m_logger.Debug(string.Format("Overriding timer {0} with {1}",
            m_timerContext.Description, description));
        }
        m_logger.Debug(string.Format("Timer {0} set for {1} seconds", description, duration.TotalSeconds));
        m_timerContext.Description = description;
        m_timerContext.State = timerState;
        // A period of -1 ms makes the timer fire once.
        m_timer.Change(duration, TimeSpan.FromMilliseconds(-1));
      }
    }

    private void CancelTimer()
    {
      lock (m_timerLock)
      {
        m_timer.Change(Timeout.Infinite, Timeout.Infinite);
        m_timerContext.Description = null;
        m_timerContext.State = ConnectionState.NotConnected;

      }
    }

    /// <summary>
    /// Runs on a thread-pool thread when a wait expires. For missing state data it aborts the
    /// pending update in ConfigManager and returns that state machine to Active; in every case it
    /// then drops the connection so the receive loop in Run takes its reconnect path.
    /// </summary>
    private void TimerExpired(object timerContext)
    {
      TimerContext context;

      lock (m_connectionLock)
      {
        context = timerContext as TimerContext;
        if (context == null)
        {
          m_logger.Warn("Unexpected type of timer expiration event");
        }
        else
        {
          m_logger.Debug(string.Format("Timer {0} expired", context.Description));
          switch (context.State)
          {
            case ConnectionState.Connected:
              m_logger.Warn(string.Format("VALDERAGreeting not received within {0} seconds of connection", GREETING_TIMEOUT.TotalSeconds));
              break;
            case ConnectionState.AwaitingRewriteData:
              m_logger.Warn(string.Format("VALDERARewriteStateData not received withing {0} seconds of VALDERARewriteStateUpdate", STATUS_DATA_TIMEOUT.TotalSeconds));
              m_configManager.AbortRewriteStateUpdate();
              m_state = ConnectionState.Active;
              break;
            case ConnectionState.AwaitingReplicationData:
              m_logger.Warn(string.Format("VALDERAReplicationStateData not received within {0} seconds of VALDERAReplicationStateUpdate", STATUS_DATA_TIMEOUT.TotalSeconds));
              m_configManager.AbortReplicationStateUpdate();
              m_replicationState = ConnectionState.Active;
              break;
            default:
              m_logger.Warn(
                string.Format("Unexpected timer {0} expiration event, Timer Context State is {1}", context.Description, context.State));
              break;
          }
        }

        // drop connection and force reconnect
        m_logger.Debug("Resetting connection on timer expiration");
        Disconnect();
        // Clears the context after Disconnect so a later expiry does not report this description
        // again.
        CancelTimer();
      }
    }

    public void Dispose()
    {
      m_timer.Dispose();
      base.Dispose();
    }

    /// <summary>
    /// Returns true once connected with the greeting timer armed, or false when termination is seen
    /// during a wait. The start time is set only when unset, so retries from HandleProtocolError
    /// keep the original start for CheckConnectionState.
    /// </summary>
    private bool EstablishConnection()
    {
      int retryCnt = 0;
      TimeSpan retryInterval = INITIAL_CONNECTION_RETRY_TIMEOUT;
      if (m_connectionStartTime == DateTime.MinValue)
      {
        m_connectionStartTime = DateTime.Now;
      }
      while (true)
      {
        lock (m_connectionLock)
        {
          m_logger.Debug("Connecting ...");
          if (Connect(m_info.address, m_info.port))
          {
            m_logger.Debug("Connected");
            m_state = ConnectionState.Connected;
            SetTimer("VALDERAGreeting", ConnectionState.Connected, GREETING_TIMEOUT);
            return true;
          }
        }
        // Every 100 failures the interval doubles while it is below 15 minutes: 1 minute at first,
        // then 2, 4 and 8 after 100, 200 and 300 failures, and 16 at 400, where it stays because
        // 16 is no longer below the limit.
        if ((retryCnt % 100) == 0)
        {
          if (retryCnt == 0)
          {
            m_logger.Error(string.Format(
              "Can't connect, retrying every {0} seconds",
              retryInterval.TotalSeconds));
          }
          else
          {
            if (retryInterval < MAX_CONNECTION_RETRY_TIMEOUT)
            {
              retryInterval += retryInterval;
            }
            m_logger.Error(string.Format(
              "Last {0} connection attempts failed, retrying every {1} seconds",
              retryCnt,
              retryInterval.TotalSeconds));
          }
        }
        retryCnt++;
        if (WaitForTerminate(retryInterval))
        {
          m_logger.Debug("Terminate detected, aborting connection attempts"); // normal shutdown
          return false;
        }
      }
    }

    /// <summary>
    /// Sleeps for the timeout; Terminate's Interrupt cuts the sleep short, and the result is just
    /// the terminate flag, so an interrupt without termination only ends the wait early.
    /// </summary>
    private bool WaitForTerminate(TimeSpan timeout)
    {
      try
      {
        Thread.Sleep(timeout);
      }
      catch (ThreadInterruptedException e)
      {
        m_logger.Debug("Thread was interrupted. Returning false to caller", e);
      }
      return m_threadTerminating;
    }

    /// <summary>
    /// Returns false only if termination is requested during the one-minute pause; otherwise it
    /// blocks until EstablishConnection connects or sees termination.
    /// </summary>
    private bool HandleProtocolError()
    {
      m_logger.Warn("Resetting connection ...");
      Disconnect();
      m_logger.Info(string.Format("Reconnecting in {0} seconds",
                INITIAL_CONNECTION_RETRY_TIMEOUT.TotalSeconds));
      if (WaitForTerminate(INITIAL_CONNECTION_RETRY_TIMEOUT))
      {
        return false;
      }
      return EstablishConnection();
    }

    private bool IsConnectionActive
    {
      get
      {
        return (m_state >= ConnectionState.Active);
      }
    }

    /// <summary>
    /// True only in Active or AwaitingRewriteData; after the greeting the state is
    /// VALDERAUnconnected, so this stays false until a rewrite state update arrives.
    /// </summary>
    public bool VALDERAConnected
    {
      get
      {
        return (m_state == ConnectionState.Active ||
                 m_state == ConnectionState.AwaitingRewriteData);
      }
    }

    public override void OnMessageHeaderReceived(RawMessage msg)
    {
      // message header has been received; the timer waiting for the
      // corresponding state data is cancelled here
      if ((m_state == ConnectionState.AwaitingRewriteData) &&
        (msg.MessageType == RewriteStateDataMessage.TYPE))
      {
        m_logger.Debug("VALDERARewriteStateData header received");
        // Cancelling on the header means the 30-second limit covers only the wait for the data
        // message to start, not the reading of its payload.
        CancelTimer();
      }
      else if ((m_replicationState == ConnectionState.AwaitingReplicationData) &&
        (msg.MessageType == ReplicationStateDataMessage.TYPE))
      {
        m_logger.Debug("VALDERAReplicationStateData header received");
        CancelTimer();
      }

    }
    /// <summary>
    /// Connection thread body; it ends only when EstablishConnection or HandleProtocolError returns
    /// false on termination, or when a null receive coincides with the terminate flag.
    /// </summary>
    private void Run()
    {
      bool proceed = EstablishConnection();

      while (proceed)
      {
        // recv loop
        RawMessage msg = ReceiveMessage();
        // A null message means the read ended, either through shutdown or a lost connection.
        if (msg == null)
        {
          if (m_threadTerminating)
          {
            proceed = false;  // normal shutdown
          }
          else
          {
            if (m_state == ConnectionState.NotConnected)
            {
              m_logger.Debug("Receive loop detected disconnect ...");
            }
            else
            {
              m_logger.Debug("Connection dropped by controller");
            }
            proceed = HandleProtocolError();
          }
          continue;
        }
        bool dispatched;
        lock (m_connectionLock)
        {
          // Holding the connection lock keeps a timer expiry from changing state halfway through a
          // handler.
          dispatched = ParseAndDispatchMessage(msg);
        }
        if (!dispatched)
        {
          m_logger.Debug(string.Format(
                          "Handler for message id={0} returned FALSE",
                          msg.MessageType));
          proceed = HandleProtocolError();
          continue;
        }
      }
    }

    /// <summary>
    /// Unknown types return false, which makes Run reset the connection.
    /// </summary>
    private bool ParseAndDispatchMessage(RawMessage msg)
    {
      switch (msg.MessageType)
      {
        case GreetingMessage.TYPE:
          return OnVALDERAGreeting(msg);

        case ConfigUpdateMessage.TYPE:
          return OnConfigUpdate(msg);

        case RewriteStateUpdateMessage.TYPE:
          return OnRewriteStateUpdate(msg);

        case RewriteStateDataMessage.TYPE:
          return OnRewriteStateData(msg);

        case ValderaUnconnectedInfoMessage.TYPE:
          return OnValderaUnconnectedInfo(msg);

        case PingResponseMessage.TYPE:
          return OnPingResponse(msg);

        case ReplicationStateUpdateMessage.TYPE:
          return OnReplicationStateUpdate(msg);

        case ReplicationStateDataMessage.TYPE:
          return OnReplicationStateData(msg);

        case SinkMessaging.ValderaMessages.CustomerIdMessage.TYPE:
          return OnCustomerIdData(msg);

        default:
          m_logger.Error(string.Format("Unexpected message received: id={0}",
                          msg.MessageType));
          return false;
      }
    }

    /// <summary>
    /// Valid only in Connected; a different remote name is logged but accepted. On success the
    /// state becomes VALDERAUnconnected, which already counts as active, and the start time is
    /// cleared so CheckConnectionState stops measuring.
    /// </summary>
    private bool OnVALDERAGreeting(RawMessage msg)
    {
      m_logger.Debug("VALDERAGreeting received");
      if (m_state != ConnectionState.Connected)
      {
        m_logger.Error(string.Format("Unexpected VALDERAGreeting while in state {0}", m_state));
        return false;
      }
      // Cancelled before parsing; a parse or send failure returns false and the connection is
      // reset anyway.
      CancelTimer();

      GreetingMessage greeting;
      try
      {
        greeting = new GreetingMessage(msg);

        if (greeting.valderaName != m_info.name)
        {
          m_logger.Warn(string.Format("Unexpected remote VALDERA name: {0}", greeting.valderaName));
        }
        m_logger.Debug(string.Format("Remote VALDERA version {0}", greeting.valderaVersion));
      }
      catch (Exception e)
      {
        m_logger.Error("Can't parse greeting message", e);
        return false;
      }
      // respond with the SinkInfo Message
      string dn = m_configManager.GetExchSvrDn();
      string agentVersion = m_configManager.AgentVersion;
      string installedVersion = m_configManager.GetInstalledVersion();
      SinkInfoMessage info = new SinkInfoMessage(VALDERA_PROTOCOL_VERSION, dn, agentVersion, installedVersion);
      m_logger.Debug(string.Format("Sending SinkInfo for event sink version {0} on exchSvrDn {1}", agentVersion, dn));
      if (!SendMessage(info))
      {
        return false;
      }
      m_state = ConnectionState.VALDERAUnconnected;
      m_logger.Debug("Connection active");
      m_connectionStartTime = DateTime.MinValue;
      return true;
    }

    /// <summary>
    /// Queues the parsed config, then asks for the customer id, whose reply OnCustomerIdData
    /// handles; any parse or queue failure resets the connection.
    /// </summary>
    private bool OnConfigUpdate(RawMessage msg)
    {
      m_logger.Debug("VALDERAConfigUpdate received");
      if (!IsConnectionActive)
      {
        m_logger.Error(string.Format("Unexpected ConfigUpdate while in state {0}", m_state));
        return false;
      }
      try
      {
        m_configManager.QueueConfigUpdate(new ClientConfigData(msg));

      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnConfigUpdate. ", e);
        return false;
      }
      if (!SendMessage(new CustomerIdRequestMessage()))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Accepted in any state; it only stores the id on ConfigManager.
    /// </summary>
    private bool OnCustomerIdData(RawMessage msg)
    {
      m_logger.Debug("CustomerIdMessage received");
      try
      {
        CustomerIdMessage message = new CustomerIdMessage(msg);
        m_configManager.CustomerId = message.CustomerId;
      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnCustomerIdData. ", e);
        return false;
      }
      return true;
    }

    /// <summary>
    /// The first update after the greeting or after VALDERAUnconnected moves the rewrite state to
    /// Active. When ConfigManager answers CODE_SEND, the timer is armed and the state becomes
    /// AwaitingRewriteData before the response goes out, so the following data message is accepted;
    /// other codes leave the state unchanged.
    /// </summary>
    private bool OnRewriteStateUpdate(RawMessage msg)
    {
      m_logger.Debug("VALDERAStateUpdate received");
      if (!IsConnectionActive)
      {
        m_logger.Error(string.Format("Unexpected rewrite StateUpdate while in state {0}", m_state));
        return false;
      }
      // move from VALDERAUnconnected to Active state if in that state
      if (m_state == ConnectionState.VALDERAUnconnected)
      {
        m_state = ConnectionState.Active;
      }

      try
      {
        RewriteStateUpdateMessage update = new RewriteStateUpdateMessage(msg);
        int response = m_configManager.StartRewriteStateUpdate(update.version);

        RewriteStateResponseMessage r = new RewriteStateResponseMessage(response);
        // 1: state data is needed
        if (response == RewriteStateResponseMessage.CODE_SEND)
        {
          SetTimer("VALDERARewriteStateData", ConnectionState.AwaitingRewriteData, STATUS_DATA_TIMEOUT);
          m_state = ConnectionState.AwaitingRewriteData;
        }
        m_logger.Debug(string.Format("Sending rewrite SinkRewriteStateResponse({0})", response));
        if (!SendMessage(r))
        {
          return false;
        }
      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnStateUpdate. ", e);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Accepted only while awaiting rewrite data; the state returns to Active only if ConfigManager
    /// takes the data, otherwise the handler fails and the connection resets.
    /// </summary>
    private bool OnRewriteStateData(RawMessage msg)
    {
      m_logger.Debug("VALDERAStateData received");
      if (m_state != ConnectionState.AwaitingRewriteData)
      {
        m_logger.Error(string.Format("Unexpected StateData while in state {0}", m_state));
        return false;
      }
      try
      {
        m_configManager.SetNewRewriteState(new RewriteStateDataMessage(msg));
        m_state = ConnectionState.Active;
      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnStateData. ", e);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Aborts any pending rewrite or replication update, cancelling its timer, invalidates the
    /// rewrite state held from the peer and sets both state machines to VALDERAUnconnected. Each
    /// check reads its state before that state is overwritten.
    /// </summary>
    private bool OnValderaUnconnectedInfo(RawMessage msg)
    {
      m_logger.Debug("ValderaUnconnected received");
      if (!IsConnectionActive)
      {
        m_logger.Error(string.Format("Unexpected VALDERAUnconnected while in state {0}", m_state));
        return false;
      }

      if (m_state == ConnectionState.AwaitingRewriteData)
      {
        CancelTimer();
        m_configManager.AbortRewriteStateUpdate();
      }
      m_state = ConnectionState.VALDERAUnconnected;
      m_configManager.InvalidateRewriteStateFromValdera();

      if (m_replicationState == ConnectionState.AwaitingReplicationData)
      {
        CancelTimer();
        m_configManager.AbortReplicationStateUpdate();
      }
      m_replicationState = ConnectionState.VALDERAUnconnected;
      return true;
    }

    private bool OnPingResponse(RawMessage msg)
    {
      m_logger.Debug("VALDERAPing received");
      // nothing to do with a ping response except recognize it
      return true;
    }

    /// <summary>
    /// Same sequence as OnRewriteStateUpdate but on m_replicationState; the activity check still
    /// reads m_state, so replication updates are refused before the greeting completes.
    /// </summary>
    private bool OnReplicationStateUpdate(RawMessage msg)
    {
      m_logger.Debug("VALDERAReplicationUpdate received");
      if (!IsConnectionActive)
      {
        m_logger.Error(string.Format(
          "Connection not active unexpected ReplicationUpdate while in state {0}",
          m_replicationState));
        return false;
      }
      // move from VALDERAUnconnected to Active state if in that state
      if (m_replicationState == ConnectionState.VALDERAUnconnected)
      {
        m_replicationState = ConnectionState.Active;
      }

      try
      {
        ReplicationStateUpdateMessage update = new ReplicationStateUpdateMessage(msg);
        int response = m_configManager.StartReplicationStateUpdate(update.version);

        ReplicationStateResponseMessage r = new ReplicationStateResponseMessage(response);
        // 1: state data is needed
        if (response == ReplicationStateResponseMessage.CODE_SEND)
        {
          SetTimer("VALDERAReplicationStateData", ConnectionState.AwaitingReplicationData, STATUS_DATA_TIMEOUT);
          m_replicationState = ConnectionState.AwaitingReplicationData;
        }
        m_logger.Debug(string.Format(
          "Sending replication ReplicationStateResponse({0})",
          response));
        if (!SendMessage(r))
        {
          return false;
        }
      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnStateUpdate. ", e);
        return false;
      }

      return true;

    }

    /// <summary>
    /// Mirror of OnRewriteStateData for replication state.
    /// </summary>
    private bool OnReplicationStateData(RawMessage msg)
    {
      m_logger.Debug("VALDERAReplicationData received");
      if (m_replicationState != ConnectionState.AwaitingReplicationData)
      {
        m_logger.Debug(string.Format(
          "Unexpected ReplicationStateData while in state {0}",
          m_replicationState));
        return false;
      }
      try
      {
        m_configManager.SetNewReplicationState(new ReplicationStateDataMessage(msg));
        m_replicationState = ConnectionState.Active;
      }
      catch (Exception e)
      {
        m_logger.Debug("Exception in OnStateData. ", e);
        return false;
      }
      return true;
    }


    /* -- public methods -- */
    public void Terminate(TimeSpan time)
    {
      // The flag is set before the interrupt so the woken WaitForTerminate returns true; a thread
      // that does not finish within the given time is aborted.
      m_threadTerminating = true;
      m_connectionThread.Interrupt();
      if (!m_connectionThread.Join(time))
      {
        m_connectionThread.Abort();
      }
    }

    /// <summary>
    /// Starts the connection thread and always returns true; a Thread can be started only once.
    /// </summary>
    public Boolean Create()
    {
      m_connectionThread.Start();
      return true;
    }

    /// <summary>
    /// Returns false only when a connection attempt began more than a day ago with no greeting
    /// completed since; otherwise it pings when connected, disconnecting if the send fails, and
    /// returns true.
    /// </summary>
    public bool CheckConnectionState()
    {
      if (m_connectionStartTime != DateTime.MinValue)
      {
        if (DateTime.Now - m_connectionStartTime > CONNECTION_DROP_TIMEOUT)
        {
          return false;
        }
      }

      if (m_state == ConnectionState.NotConnected)
      {
        m_logger.Debug("Unable to send SinkPing message -- not connected");
      }
      else if (!SendMessage(new PingRequestMessage()))
      {
        m_logger.Debug("Unable to send SinkPing message, dropping connection");
        Disconnect();
      }

      return true;
    }

  }
}
