namespace TELLERA.Components.Database
{
    /// <summary>
    /// Defines when a database statement is executed.
    /// </summary>
    public enum ExecuteCondition
    {
        /// <summary>
        /// NeverExecute is 0, so an unset field of this type means the statement never runs.
        /// </summary>
        NeverExecute = 0,
        WhenCreatingDatabase = 1,
        WhenObjectDoesNotExist = 2,
        AlwaysExecute = 3,
    }
}
