// Stand-in for Unity's VideoPlayer (UnityEngine.Video): a URL source is prepared once its file answers over HTTP (prepareCompleted), or reports the download's error (errorReceived); nothing is decoded or drawn.
using UnityEngine.Networking;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public enum VideoSource { VideoClip, Url }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event ErrorEventHandler errorReceived;

        public VideoRenderMode renderMode { get; set; }
        public VideoSource source { get; set; }
        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            isPrepared = false;
            var request = UnityWebRequest.Get(url);
            request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError || request.downloadHandler.data.Length == 0)
            {
                errorReceived?.Invoke(this, request.error ?? "empty video");
                return;
            }
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        /// <summary>Plays once prepared (an unprepared player prepares first, as Unity's does).</summary>
        public void Play()
        {
            if (!isPrepared && !string.IsNullOrEmpty(url)) Prepare();
            isPlaying = isPrepared;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
