using UnityEngine;

/// <summary>
/// 从asset bundle 文件夹读取到工程
/// </summary>
public class AssetBundlePaths
{
    /// <summary>
    /// 根据资源名字拼接出assetbundle地址
    /// </summary>
    /// <param name="name">资源名字</param>
    /// <returns></returns>
    public static string GetAssetBundlePath(string name)
    {
        string path = string.Empty;//获得asset bundle的路径
        // url is built but not used; only the path below is returned.
        string url = "Assetbundles/prefab/" + name;
        string relative = "!assets/Assetbundles/prefab/" + name;
        // The "!assets" segment is appended directly to Application.dataPath, giving a path into
        // the packaged assets folder.
        path = Application.dataPath + relative;
        Debug.LogFormat("--asset path {0}", path);
        return path;
    }

}
