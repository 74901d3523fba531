using TELLERA.Components.Config;
using log4net;
using System;

namespace TELLERA.Harvester.HarvesterCore.Settings
{
   /// <summary>
   /// Debug switches loaded from the "HARVESTER_CONFIG_DEBUG_COMPONENT" key. Setting either one to
   /// true suppresses one kind of record clearance.
   /// </summary>
   public class HarvesterDebugConfig
   {
      public bool DisableStatisticsClearance
      {
         get;
         set;
      }

      public bool DisableCacheClearance
      {
         get;
         set;
      }
   }

   public static class HarvesterDebugConfigLoader
   {
      //CLEAR CACHE RECORDS:
      //Get():
      // it gets special override from harvester component harvester_debug that is in the key "HARVESTER_CONFIG_DEBUG_COMPONENT".  
      // if there is no special override, it will use the product's default.
      //
      // Set():
      // _______ method to override product's default
      // * the admin can set the key DisableCacheClearance value to true in the 
      //   "HARVESTER_CONFIG_DEBUG_COMPONENT"
      //
      //
      // Comment: Info about product defaults. Default is set to true which means delete records in cache db.

      private static ILog Logger { get; set; }

      static HarvesterDebugConfigLoader()
      {
         Logger = LogManager.GetLogger( typeof( HarvesterDebugConfigLoader ) );
      }

      /// <summary>
      /// Returns true unless the stored config sets DisableCacheClearance. If no stored config
      /// exists, returns false, which is the opposite of the default.
      /// </summary>
      public static bool IsAllowedToClearCacheRecords()
      {
         //product's default
         bool bAllowedToClear = true;
         // Created first so its type can be passed to LoadObject. It is then replaced by whatever
         // the load returns, including null.
         var debugConfig = new HarvesterDebugConfig();

         try
         {
            debugConfig = ConfigManager.Instance.LoadObject<HarvesterDebugConfig>( "HARVESTER_CONFIG_DEBUG_COMPONENT", debugConfig.GetType() );

            // If the settings don't exist (may happen during upgrade) then don't clear.
            if( null == debugConfig )
            {
               return false;
            }

            Logger.Info( "IsAllowedToClearCacheRecords:DisableCacheClearance value:" + debugConfig.DisableCacheClearance );
            // A stored config with DisableCacheClearance false allows clearing.
            bAllowedToClear = ( false == debugConfig.DisableCacheClearance );
         }
         catch( Exception ex )
         {
            // A load failure is only logged and falls back to the default of true. So an exception
            // allows clearing while a missing config forbids it.
            Logger.Debug( "IsAllowedToClearCacheRecords error reading harvester debug settings", ex );
         }

         return bAllowedToClear;
      }

      //CLEAR STATISTICS RECORDS:
      //Get():
      // it gets special override from harvester component harvester_debug that is in the key "HARVESTER_CONFIG_DEBUG_COMPONENT".  
      // if there is no special override, it will use the product's default.
      //
      // Set():
      // _______ method to override product's default
      // * the admin can set the key DisableStatisticsClearance value to true in the
      //   "HARVESTER_CONFIG_DEBUG_COMPONENT"
      //
      //
      // Comment: Info about product defaults. Default is set to true which means delete records in statistics db.

      public static bool IsAllowedToClearStatisticsRecords()
      {
         //product's default
         bool bAllowedToClear = true;
         // Follows the same rules as IsAllowedToClearCacheRecords, but reads
         // DisableStatisticsClearance from the same key.
         var debugConfig = new HarvesterDebugConfig();

         try
         {
            debugConfig = ConfigManager.Instance.LoadObject<HarvesterDebugConfig>( "HARVESTER_CONFIG_DEBUG_COMPONENT", debugConfig.GetType() );

            // If the settings don't exist (may happen during upgrade) then don't clear.
            if( null == debugConfig )
            {
               return false;
            }

            Logger.Info( "IsAllowedToClearStatisticsRecords:DisableStatisticsClearance value:" + debugConfig.DisableStatisticsClearance );
            bAllowedToClear = ( false == debugConfig.DisableStatisticsClearance );
         }
         catch( Exception ex )
         {
            // As with the cache check, a read error leaves clearing allowed.
            Logger.Debug( "IsAllowedToClearStatisticsRecords error reading harvester debug settings", ex );
         }

         return bAllowedToClear;
      }

   }
} //namespace
