// Namespace that ZensabexSystem imports; it uses nothing from it.
namespace Zaltanix.IdleMarket.Controller
{
}
