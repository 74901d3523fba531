namespace TELLERA.Datacenter.Legacy.MessageService
{
    /// <summary>
    /// Ordered by user id, as the manual retention task sorts the users it resumes by.
    /// </summary>
    public partial class ManualClassificationUserResponse : System.IComparable<ManualClassificationUserResponse>
    {
        public int CompareTo(ManualClassificationUserResponse other)
        {
            return userID.CompareTo(other.userID);
        }
    }
}
