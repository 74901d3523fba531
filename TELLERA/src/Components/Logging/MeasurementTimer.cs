/*
 * Polls a callback for a string measurement and stores it through ConfigManager under
 * "MEASUREMENT_COMPONENT", keyed by the given name. A thread-pool timer drives TimerTick, while
 * ForceTimerTick saves a given value at once on the caller's thread. Both paths store
 * NameValue(name, value, type, DateTime.Now).ToString(). Dispose stops the timer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using log4net;

using TELLERA.Components.Config;

namespace TELLERA.Components.Logging 
{
    /// <summary>
    /// This class will record a measurement once a minute, obtained from the callback routine
    /// </summary>
    [System.Obsolete]
    public class MeasurementTimer : System.IDisposable 
    {
        public delegate string DataRetrievalCallback();
        
        #region local attributes
        
        private readonly ILog m_logger = LogManager.GetLogger(typeof(MeasurementTimer));
        private System.Threading.Timer m_timer = null;

        private string m_name = null;
        private int m_type = -1;

        private DataRetrievalCallback m_getData = null;

        #endregion

        public MeasurementTimer( string registryKey , int dataType , DataRetrievalCallback callBack ) 
        {
            // Due time and period are both 60000 ms, so the first reading is taken one minute
            // after construction and then once a minute.
            m_timer = new System.Threading.Timer( new TimerCallback(TimerTick), null , 60000L, 60000L);
            m_name = registryKey;
            m_type = dataType;
            m_getData = callBack;
        }

        public void ForceTimerTick( string val ) 
        {
            if( m_logger.IsDebugEnabled ) 
            {
                m_logger.Debug("Forcing a timer tick with value [" + val + "]");
            }
            SaveNameValue( val );
        }

        private void TimerTick( object o ) 
        {
            if( m_logger.IsDebugEnabled ) 
            {
                m_logger.Debug("Timer tick: " + m_name);
            }
            // Runs on a thread-pool thread; a null result skips the save for this tick.
            string val = m_getData();
            if( val != null ) 
            {
                SaveNameValue( val );
            }
        }

        /// <summary>
        /// Writes nothing when val is null or when the formatted string is null.
        /// </summary>
        private void SaveNameValue( string val ) 
        {
            if (val != null)
            {
                string fnval = new NameValue(m_name, val, m_type, DateTime.Now).ToString();

                if (fnval != null)
                {
                    ConfigManager.Instance.SetValue<string>("MEASUREMENT_COMPONENT", m_name, fnval);
                }
            }
        }

        /// <summary>
        /// Disposing the timer stops further ticks but does not wait for a tick already running.
        /// </summary>
        public void Dispose() 
        {
            if( m_timer != null ) 
            {
                m_timer.Dispose();
            }
        }
    }
}
