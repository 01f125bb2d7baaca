public class DirectoryUtils
{
    /// <summary>
    /// The path of the folder that holds the last component: "/a/b/Documents" gives "/a/b"
    /// </summary>
    public static string pathByRemovingLastPathComponent(string pPath)
    {
        string lPath = pPath.TrimEnd('/');
        int lSlash = lPath.LastIndexOf('/');
        return lSlash < 0 ? string.Empty : lPath.Substring(0, lSlash);
    }
}
