namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>
    /// One prize of a spin or a chest as the server replies it.
    /// </summary>
    public class GachaPrizesModel
    {
        public GachaType Type;
        public string json;
        public int value;
        public bool highlight;
    }
}
