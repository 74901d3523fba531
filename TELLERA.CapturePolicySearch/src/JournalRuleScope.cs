/*
 * Lists journal rule scopes; Undefined is zero, the enum's default value.
 */
namespace TELLERA.CapturePolicySearch
{
    public enum JournalRuleScope
    {
        Undefined,
        Global,
        Internal,
        External,
    }
}
