namespace TELLERA.Components.Replication
{
// ReSharper disable once RedundantExtendsListEntry
    public class EmailAddressEnumerator : GenericEnumeratorWrapper<EmailAddress>
    {
    }
}
