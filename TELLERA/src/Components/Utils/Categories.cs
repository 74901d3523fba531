namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Defines the grouping category types for deriving members of the same attribute category.
    /// </summary>
    public static class Categories
    {
        /// <summary>
        /// "Action"
        /// </summary>
        public const string Action = "Action";

        /// <summary>
        /// "Appearance"
        /// </summary>
        public const string Appearance = "Appearance";

        /// <summary>
        /// "Behavior"
        /// </summary>
        public const string Behavior = "Behavior";

        /// <summary>
        /// "Data"
        /// </summary>
        public const string Data = "Data";

        /// <summary>
        /// "Layout"
        /// </summary>
        public const string Layout = "Layout";
    }
}
