// Namespace that ZensabexGameDynamicModel imports; it uses nothing from it.
namespace zaltanix.corebase.tools
{
}
