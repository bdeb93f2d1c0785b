namespace UnityEditor.XCodeAPI
{
    public enum PBXSourceTree
    {
        /// <summary>
        /// Set to zero, so the default value is Absolute.
        /// </summary>
        Absolute = 0,   // Root relative
        Group,      // Use the parent's directory location
        Build,
        Developer,  // DEVELOPER_DIR
        Sdk,        // SDKROOT
        Source,     // SOURCE_ROOT
    }
}
