namespace zaltanix.video
{
    /// <summary>
    /// The video ad networks, named as the config's video_ad_providers_order names them.
    /// MaxServiceId is the sentinel for a name that is none of them.
    /// </summary>
    public enum EProvider
    {
        IronSource,
        MaxServiceId
    }
}
