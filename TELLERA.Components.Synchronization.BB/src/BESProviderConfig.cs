/*
 * Contracts through which a BES provider config hands out database contents, each disposable and
 * exposing its server name, ForceMdsHost, servers and users.
 */
using System;
using System.Collections.Generic;

namespace TELLERA.Components.Synchronization.BB
{
    public interface IBESProviderConfig
    {
        IList<IBESDatabaseContent> GetBesDatabases();
        bool DoRealPushTest();
        bool FailPushTests();
    }

    public interface IBESDatabaseContent : IDisposable
    {
        String ServerName
        {
            get;
        }

        String ForceMdsHost
        {
            get;
        }

        IList<BESServer> GetServers();

        IList<BlackBerryUser> GetUsers();
    }

}
