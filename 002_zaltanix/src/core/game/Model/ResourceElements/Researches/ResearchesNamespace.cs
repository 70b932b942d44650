// Namespace that SaleMenu imports; it uses nothing from it.
namespace Zaltanix.Core.Game.Model.ResourceElements.Researches
{
}
