namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Where the player connects from, as the server sees it.
    /// </summary>
    public class GeoIpResult
    {
        public string country;
    }
}
