// Stand-in for Unity's UnityWebRequestTexture/DownloadHandlerTexture: the image is downloaded over HTTP and loaded into a Texture2D.
namespace UnityEngine.Networking
{
    public class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        /// <summary>Null when nothing was downloaded.</summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null && data != null && data.Length > 0)
                {
                    _texture = new Texture2D();
                    _texture.LoadImage(data);
                }
                return _texture;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
