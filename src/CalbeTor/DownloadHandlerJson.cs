using UnityEngine.Networking;

namespace CalbeTor
{
    /// <summary>
    /// Keeps the body of a config request; GetContent reads it back as text.
    /// </summary>
    public class DownloadHandlerJson : DownloadHandler
    {
        public static string GetContent(UnityWebRequest request)
        {
            return request.downloadHandler.text;
        }
    }
}
