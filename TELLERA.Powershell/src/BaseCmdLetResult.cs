namespace TELLERA.Powershell
{
    /// <summary>
    /// Base for entities mapped from a Get-* result. When the cmdlet returns no such entity, the
    /// raw value is kept in DynamicResult.
    /// </summary>
    public class BaseCmdletResult
    {
        /// <summary>
        /// The result of a Get-* powershell command can be either a single non-base type or
        /// an enumerable of base type. The Powershell cmdlet SDK provides a base type for returned entities (Such as PSADGroup
        /// for Get-ADGroup), but does not provide generic entity for built-in types (such as a single int value).
        /// use DynamicResult if the Get-* command does not return a type derived from BaseCmdletResult type.
        /// </summary>
        public dynamic DynamicResult;
    }
}
