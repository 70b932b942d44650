/*
 * Zenject factory that produces IIncrementalSale instances through its Create method.
 */
using Zenject;
namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSaleFactory: Factory<IIncrementalSale> { }
}
