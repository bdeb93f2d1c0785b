/*
 * Internal five-member enum, NotBuildable (0) through CopyFile (4).
 */
namespace UnityEditor.XCodeAPI
{
    internal enum PBXFileType
    {
        NotBuildable,
        Framework,
        Source,
        Resource,
        CopyFile
    }
}
