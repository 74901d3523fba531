/*
 * Reads harvester database limits from the stored HARVESTER_DATABASE_COMPONENT settings and falls
 * back to built-in defaults. HarvesterDatabaseConfig is the shape of those settings, with -1
 * marking a value as unset. Each loader method loads a fresh copy on every call, logs the stored
 * value, and returns it only when it differs from -1. Any failure while loading is logged and the
 * default is returned, so callers never see the exception.
 */
using System;
using log4net;
using TELLERA.Components.Config;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Harvester.HarvesterCore.Settings
{
   public class HarvesterDatabaseConfig
   {
      /// <summary>
      /// -1 means not configured. The loaders treat only this exact value as unset, so 0 or any
      /// other negative number stored in settings is returned as it is.
      /// </summary>
      public const int UNSET_VALUE_MSG_LIMIT_ = -1;
      public const int UNSET_VALUE_DATABASE_SIZE = -1;
      public const int UNSET_VALUE_HARVESTER_DATABASE_TIMEOUT = -1;

      public const int DEFAULT_MSG_LIMIT = 10000;
      public const int DEFAULT_HARVESTER_TIMEOUT = 2000;

      public const long MegaByteToBytes = 1048576L;
      public const long DefaultMaxDatabaseSizeMB = 3800L;
      /// <summary>
      /// 3800 × 1,048,576 = 3,984,588,800 bytes. This is computed at compile time as a long because
      /// it exceeds the int range.
      /// </summary>
      public const long DefaultMaxDatabaseSize = DefaultMaxDatabaseSizeMB * MegaByteToBytes;

      /// <summary>
      /// Every property starts at its unset sentinel. The loaders use this instance only to supply
      /// the type for LoadObject and then replace it with the loaded object.
      /// </summary>
      public HarvesterDatabaseConfig()
      {
         MaxDatabaseSizeAllowed = UNSET_VALUE_DATABASE_SIZE;
         LimitMessageCount = UNSET_VALUE_MSG_LIMIT_;
         HarvesterStatsDatabaseTimeout = UNSET_VALUE_HARVESTER_DATABASE_TIMEOUT;
         HarvesterCacheDatabaseTimeout = UNSET_VALUE_HARVESTER_DATABASE_TIMEOUT;
      }

      /// <summary>
      /// Size in megabytes; GetMaxSizeOfCacheDBBeforeCleanup converts it to bytes.
      /// </summary>
      public int MaxDatabaseSizeAllowed
      {
         get;
         set;
      }

      [RegistryElement("MsgCountLimit")]
      public int LimitMessageCount
      {
         get;
         set;
      }

      public int HarvesterCacheDatabaseTimeout
      {
         get;
         set;
      }

      public int HarvesterStatsDatabaseTimeout
      {
         get;
         set;   
      }
   }

   public static class HarvesterDatabaseConfigLoader
   {
      // Each value is read from the "HARVESTER_DATABASE_COMPONENT" settings.
      // If the value there is unset, the product's default is used.

      private static ILog Logger { get; set; }
      
      static HarvesterDatabaseConfigLoader()
      {
         Logger = LogManager.GetLogger(typeof (HarvesterDatabaseConfigLoader));
      }

      public static long GetMaxSizeOfCacheDBBeforeCleanup()
      {
         long maxSize = HarvesterDatabaseConfig.DefaultMaxDatabaseSize;
         var harvesterReg = new HarvesterDatabaseConfig();

         try
         {
            harvesterReg = ConfigManager.Instance.LoadObject<HarvesterDatabaseConfig>("HARVESTER_DATABASE_COMPONENT", harvesterReg.GetType());
            // If LoadObject returns null, this property read throws and lands in the catch, which
            // keeps the default.
            Logger.Info("GetMaxSizeOfCacheDBBeforeCleanup:" + harvesterReg.MaxDatabaseSizeAllowed);
            if (HarvesterDatabaseConfig.UNSET_VALUE_DATABASE_SIZE != harvesterReg.MaxDatabaseSizeAllowed)
            {
               // The int is widened to long before the multiplication, so large sizes do not
               // overflow: 5000 MB gives 5,242,880,000 bytes.
               maxSize = harvesterReg.MaxDatabaseSizeAllowed * HarvesterDatabaseConfig.MegaByteToBytes;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("GetMaxSizeOfCacheDBBeforeCleanup error reading harvester debug settings", ex);
         }
         
         return maxSize;
      }

      public static int GetMessageLimitCount()
      {
         // Returns 10,000 when the stored limit is -1 or cannot be read.
         int messageCountLimit = HarvesterDatabaseConfig.DEFAULT_MSG_LIMIT;
         var harvesterReg = new HarvesterDatabaseConfig();

         try
         {
            harvesterReg = ConfigManager.Instance.LoadObject<HarvesterDatabaseConfig>("HARVESTER_DATABASE_COMPONENT", harvesterReg.GetType());
            Logger.Info("GetMessageLimitCount:" + harvesterReg.LimitMessageCount);
            if (HarvesterDatabaseConfig.UNSET_VALUE_MSG_LIMIT_ != harvesterReg.LimitMessageCount)
            {
               messageCountLimit = harvesterReg.LimitMessageCount;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("GetMessageLimitCount error reading harvester debug settings", ex);
         }

         return messageCountLimit;
      }

      public static int GetHarvesterStatsDatabaseTimeout()
      {
         // Both timeout getters share the DEFAULT_HARVESTER_TIMEOUT of 2000 but read separate
         // stored values, so the stats and cache timeouts can be set independently.
         int timeoutLimit = HarvesterDatabaseConfig.DEFAULT_HARVESTER_TIMEOUT;
         var harvesterReg = new HarvesterDatabaseConfig();

         try
         {
            harvesterReg = ConfigManager.Instance.LoadObject<HarvesterDatabaseConfig>("HARVESTER_DATABASE_COMPONENT", harvesterReg.GetType());
            Logger.Info("GetHarvesterDatabaseTimeout:" + harvesterReg.HarvesterStatsDatabaseTimeout);
            if (HarvesterDatabaseConfig.UNSET_VALUE_HARVESTER_DATABASE_TIMEOUT != harvesterReg.HarvesterStatsDatabaseTimeout)
            {
               timeoutLimit = harvesterReg.HarvesterStatsDatabaseTimeout;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("GetHarvesterDatabaseTimeout error reading harvester debug settings", ex);
         }

         return timeoutLimit;
      }

      public static int GetHarvesterCacheDatabaseTimeout()
      {
         // Follows the same pattern as the stats timeout, but reads HarvesterCacheDatabaseTimeout
         // instead.
         int timeoutLimit = HarvesterDatabaseConfig.DEFAULT_HARVESTER_TIMEOUT;
         var harvesterReg = new HarvesterDatabaseConfig();

         try
         {
            harvesterReg = ConfigManager.Instance.LoadObject<HarvesterDatabaseConfig>( "HARVESTER_DATABASE_COMPONENT",harvesterReg.GetType());
            Logger.Info("GetHarvesterDatabaseTimeout:" + harvesterReg.HarvesterCacheDatabaseTimeout);
            if( HarvesterDatabaseConfig.UNSET_VALUE_HARVESTER_DATABASE_TIMEOUT != harvesterReg.HarvesterCacheDatabaseTimeout)
            {
               timeoutLimit = harvesterReg.HarvesterCacheDatabaseTimeout;
            }
         }
         catch (Exception ex)
         {
            Logger.Error("GetHarvesterDatabaseTimeout error reading harvester debug settings", ex);
         }

         return timeoutLimit;
      }
   }
}
