/*
 * Tells which kind of prize a GachaPrizesModel.Type holds.
 */
namespace zaltanix.coreserver.calls.gachas
{
    public enum GachaType
    {
        RESOURCES,
        CHARACTERS
    }
}
