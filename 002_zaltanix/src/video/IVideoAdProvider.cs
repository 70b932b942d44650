namespace zaltanix.video
{
    /// <summary>
    /// A video ad network as VideoAdSystem drives it.
    /// </summary>
    public interface IVideoAdProvider
    {
        string UserId { set; }

        bool IsVideoAvailable { get; }

        EProvider AdProvider { get; }

        void Initialize();

        void PreloadVideo();

        bool ShowVideo();

        bool ShowOfferWall();

        bool IsOfferwallAvailable();
    }
}
