// Stand-in for Unity's UnityWebRequest on file:// URLs: Unity reads the local file (any number of slashes after "file:"); a missing file is a network error ("Cannot connect to destination host").
using System.IO;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest
    {
        private bool IsFileUrl => url != null && url.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase);

        private void ReadFile()
        {
            string path = "/" + url.Substring("file:".Length).TrimStart('/');
            if (!File.Exists(path))
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
                return;
            }
            downloadHandler.data = File.ReadAllBytes(path);
            downloadHandler.text = System.Text.Encoding.UTF8.GetString(downloadHandler.data);
            responseCode = 200;
        }
    }
}
