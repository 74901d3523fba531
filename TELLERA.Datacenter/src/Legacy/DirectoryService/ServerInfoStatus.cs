namespace TELLERA.Datacenter.Legacy.DirectoryService {

    /// <summary>
    /// The codes of ServerInfoResponse.status (sent as an int): the servers are listed, the
    /// organisation is not known, or no topology has been synchronised for it yet.
    /// </summary>
    public enum ServerInfoStatus {

        StatusOk = 1,

        BadOrgName = 2,

        NoTopology = 3,
    }
}
