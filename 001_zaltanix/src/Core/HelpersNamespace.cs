// Namespace that DisplayerBase imports; it uses nothing from it.
namespace Zaltanix.Core.Helpers
{
}
