// Namespace that ZensabexSystem imports; it uses nothing from it.
namespace zaltanix.corebase.analytics
{
}
