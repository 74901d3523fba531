/*
 * Shows live Lync archive export totals and transform rates in a small dialog. The constructor
 * opens both counter sets read-only and starts the refresh timer, and each tick copies four
 * counter values into the read-only text boxes. The designer sets the timer's SynchronizingObject
 * to this form, so ticks run on the UI thread and can write to the controls directly.
 */
using log4net;
using System;
using System.Windows.Forms;
using TELLERA.Utils.Registry;
using TELLERA.Components.PerformanceCounters;

namespace TELLERA.Harvester.Console.Main
{
    public partial class LyncArchiveStatisticsForm : Form
    {
        const string _msgBoxCaption = "Lync Archive Statistics";

        static ILog _logger = LogManager.GetLogger(typeof(LyncArchiveStatisticsForm));
        LyncArchivePerformanceCounters _lyncArchiveCounters;
        TransformPerformanceCounters _transformCounters;

        public LyncArchiveStatisticsForm()
        {
            try
            {
                InitializeComponent();

                // If either counter set cannot be opened, the catch below runs before the timer is
                // enabled, so the tick handler never sees null counters.
                _lyncArchiveCounters = new LyncArchivePerformanceCounters(readOnly: true);
                _transformCounters = new TransformPerformanceCounters(readOnly: true);

                _refreshTimer.Enabled = true;
                // Replaces the 500 ms interval set in the designer, so the values refresh every 3
                // seconds.
                _refreshTimer.Interval = 3000;
            }
            catch (Exception ex)
            {
                string errmsg = "Unable to initialize LyncArchiveStatisticsForm. It could be because the performance counters are not available yet.";

                _logger.Error(errmsg, ex);
                MessageBox.Show(errmsg, _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        void HandleRefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Totals use #,##0, so 1234567 shows as 1,234,567 in a comma-grouping culture and zero
            // shows as 0. Rates use 0.0, so 12.36 shows as 12.4.
            try
            {
                // Lync Archive Service counters
                 _totalMsgsExportedFromLyncSQLTextBox.Text = _lyncArchiveCounters.TotalMessagesExportedFromLyncSQL.ToString("#,##0");
                _totalMsgsExportedFromExchangeTextBox.Text = _lyncArchiveCounters.TotalMessagesExportedFromExchange.ToString("#,##0");

                // Transform service counters
                _transformRateForLyncSQLTextBox.Text = _transformCounters.MessagesFromLyncSQLSuccessfullyTransformedPerSecond.ToString("0.0");
                _transformRateForExchangeTextBox.Text = _transformCounters.MessagesFromExchangeSuccessfullyTransformedPerSecond.ToString("0.0");
            }
            catch (Exception)
            {
                // Only the message is logged, not the exception; the timer keeps running, so the
                // next tick tries again.
                _logger.Error("Unable to monitor Lync Archive and/or Transform service performance counters");
            }

        }
    }
}
