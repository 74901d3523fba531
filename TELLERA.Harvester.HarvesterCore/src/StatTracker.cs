/*
 * Hands out a statistics data-access object for one task id, bound to the shared stats database
 * instance and typed by the kind of scan statistics.
 */
using System.Xml.Serialization;
using log4net;
using TELLERA.Utils;
using TELLERA.Harvester.HarvesterCore.Database;

namespace TELLERA.Harvester.HarvesterCore
{
   public static class StatTracker
   {
      public static log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(StatTracker));

      public static StatsDAO<T> GetStatsDAO<T>( string taskId ) where T : MailScanStats, new()
      {
         return new StatsDAO<T>( StatTrackerDatabaseInstancer.Instance.Database, taskId );
      }

   }
}
