/*
 * Builds RunspacePool objects aimed at a remote WS-Management endpoint, in four authentication
 * flavours: Negotiate, Kerberos, Default with optional credentials, and a certificate thumbprint.
 * Each flavour has a Uri overload that turns both URIs into strings and calls its string overload.
 * The string overload builds a WSManConnectionInfo, passes it to RunspaceFactory with the runspace
 * bounds, then sets the apartment and thread options. Pools come back unopened, so the caller must
 * open and later dispose them. The defaults are one to five runspaces, an STA apartment and a new
 * thread per call.
 */
namespace TELLERA.Powershell
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Threading;

    public static class RemoteRunspaceCreator
    {
        /// <summary>
        /// If connectionUri or schemaUri is null, ToString throws NullReferenceException before any
        /// connection object is built.
        /// </summary>
        public static RunspacePool CreateRunspacePoolUsingNegotiateAuth(
            Uri connectionUri,
            Uri schemaUri,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            return CreateRunspacePoolUsingNegotiateAuth(
                connectionUri.ToString(),
                schemaUri.ToString(),
                minRunspaces,
                maxRunspaces,
                apartmentState,
                threadOptions);
        }

        public static RunspacePool CreateRunspacePoolUsingNegotiateAuth(
            string connectionUri,
            string schemaUri,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            // new Uri parses connectionUri here, so a malformed string throws UriFormatException
            // before any pool exists. The credential is null, so no explicit user name or password
            // is supplied.
            var connectionInfo = new WSManConnectionInfo(
                new Uri(connectionUri),
                schemaUri,
                PSCredentialCreator.CreatePSCredential())
            {
                AuthenticationMechanism = AuthenticationMechanism.Negotiate,
            };

            // The bounds are checked by the factory: a minimum or maximum below one, or a minimum
            // above the maximum, throws ArgumentException.
            var runspacePool = RunspaceFactory.CreateRunspacePool(minRunspaces, maxRunspaces, connectionInfo);

            // These two properties are set while the pool is still unopened.
            runspacePool.ApartmentState = apartmentState;
            runspacePool.ThreadOptions = threadOptions;

            return runspacePool;
        }

        /// <summary>
        /// Mirrors the Negotiate pair in every step and differs only in the mechanism it requests.
        /// </summary>
        public static RunspacePool CreateRunspacePoolUsingKerberos(
            Uri connectionUri,
            Uri schemaUri,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            return CreateRunspacePoolUsingKerberos(
                connectionUri.ToString(),
                schemaUri.ToString(),
                minRunspaces,
                maxRunspaces,
                apartmentState,
                threadOptions);
        }

        public static RunspacePool CreateRunspacePoolUsingKerberos(
            string connectionUri,
            string schemaUri,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            // Like Negotiate, this passes a null credential, so Kerberos gets no explicit account
            // from here.
            var connectionInfo = new WSManConnectionInfo(
                new Uri(connectionUri),
                schemaUri,
                PSCredentialCreator.CreatePSCredential())
            {
                AuthenticationMechanism = AuthenticationMechanism.Kerberos,
            };

            var runspacePool = RunspaceFactory.CreateRunspacePool(minRunspaces, maxRunspaces, connectionInfo);

            runspacePool.ApartmentState = apartmentState;
            runspacePool.ThreadOptions = threadOptions;

            return runspacePool;
        }

        /// <summary>
        /// This is the only flavour that accepts a credential. Because credentials comes before
        /// minRunspaces, a positional caller must pass it, even as null, to reach the runspace
        /// counts.
        /// </summary>
        public static RunspacePool CreateRunspacePoolUsingDefaultAuth(
            Uri connectionUri,
            Uri schemaUri,
            PSCredential credentials = null,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            return CreateRunspacePoolUsingDefaultAuth(
                connectionUri.ToString(),
                schemaUri.ToString(),
                credentials,
                minRunspaces,
                maxRunspaces,
                apartmentState,
                threadOptions);
        }

        public static RunspacePool CreateRunspacePoolUsingDefaultAuth(
            string connectionUri,
            string schemaUri,
            PSCredential credentials = null,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            // AuthenticationMechanism.Default leaves the choice of mechanism to WS-Management, and
            // the credentials may stay null.
            var connectionInfo = new WSManConnectionInfo(new Uri(connectionUri), schemaUri, credentials)
            {
                AuthenticationMechanism = AuthenticationMechanism.Default
            };

            var runspacePool = RunspaceFactory.CreateRunspacePool(minRunspaces, maxRunspaces, connectionInfo);

            runspacePool.ApartmentState = apartmentState;
            runspacePool.ThreadOptions = threadOptions;

            return runspacePool;
        }

        /// <summary>
        /// Takes a thumbprint string in place of a credential. The first URI is the endpoint that
        /// accepts certificate logons.
        /// </summary>
        public static RunspacePool CreateRunspacePoolUsingCertificate(
            Uri certConnectionUri,
            Uri schemaUri,
            string thumbprint,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            return CreateRunspacePoolUsingCertificate(
                certConnectionUri.ToString(),
                schemaUri.ToString(),
                thumbprint,
                minRunspaces,
                maxRunspaces,
                apartmentState,
                threadOptions);
        }

        public static RunspacePool CreateRunspacePoolUsingCertificate(
            string certConnectionUri,
            string schemaUri,
            string thumbprint,
            int minRunspaces = 1,
            int maxRunspaces = 5,
            ApartmentState apartmentState = ApartmentState.STA,
            PSThreadOptions threadOptions = PSThreadOptions.UseNewThread)
        {
            // This constructor takes the thumbprint directly, so no AuthenticationMechanism is set
            // and the WSManConnectionInfo default applies.
            var connectionInfo = new WSManConnectionInfo(new Uri(certConnectionUri), schemaUri, thumbprint);

            // Pool creation and option setup match the other three flavours.
            var runspacePool = RunspaceFactory.CreateRunspacePool(minRunspaces, maxRunspaces, connectionInfo);

            runspacePool.ApartmentState = apartmentState;
            runspacePool.ThreadOptions = threadOptions;

            return runspacePool;
        }
    }
}
