namespace zaltanix.video
{
    /// <summary>
    /// Why a video could not be shown. The networks' own error codes are cast to it as they are.
    /// </summary>
    public enum EError
    {
        VideoNotLoaded
    }
}
