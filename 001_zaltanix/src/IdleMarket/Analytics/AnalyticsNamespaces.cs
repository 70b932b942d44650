// Namespaces that ZensabexSystem imports; it uses nothing from them.
namespace Zaltanix.IdleMarket.Analytics.Events
{
}

namespace Zaltanix.IdleMarket.Analytics.ABTesting
{
}
