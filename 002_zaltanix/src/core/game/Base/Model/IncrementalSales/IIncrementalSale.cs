using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>
    /// A sale whose price grows with each purchase, up to a limit.
    /// </summary>
    public interface IIncrementalSale : IModel
    {
        IncrementalSaleDynamicModel Data { get; }

        void AssociateWith(IncrementalSaleDynamicModel data);
    }
}
