/*
 * Asks the Valdera service for the replication configuration tied to a registration key and
 * returns the user names it lists as enabled, going through an injected services manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.ValderaService;
namespace TELLERA.Harvester.HarvesterCore
{
    public class ArchiveUsersDownloader
    {
         private readonly IServicesManager _servicesManager;

         /// <summary>
         /// Falls back to the shared ServicesManager instance; the other constructor lets a caller
         /// supply any IServicesManager.
         /// </summary>
         public ArchiveUsersDownloader() : this(ServicesManager.GetInstance()){}

         public ArchiveUsersDownloader(IServicesManager servicesManager)
         {
            _servicesManager = servicesManager;
         }

        public IList<String> DownloadArchiveUsers(string regKey)
        {
            RimDataRequest rimDataRequest = new RimDataRequest
            {
                replicationConfigVersion = -1,
                sinkConfigVersion = -1,
                valderaConfigVersion = -1
            };

            RimDataResponse response = _servicesManager.Valdera.getRimConfig(regKey, rimDataRequest);

            // A missing replication config or user list yields an empty list rather than null.
            if (response.replicationConfig == null || response.replicationConfig.enabledUsers == null)
            {
                return new List<string>();
            }

            return response.replicationConfig.enabledUsers.ToList();
        }
    
    }
}
