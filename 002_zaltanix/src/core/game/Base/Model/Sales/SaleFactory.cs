/*
 * Zenject factory that produces ISale instances through its Create method.
 */
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SaleFactory : Factory<ISale>
    {
    }
}
