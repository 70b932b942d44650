using Zaltanix.Core.Game.Base.Model.Sales;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>
    /// The player's sales; resolving a sale attaches the in-app it sells, which must exist.
    /// </summary>
    public class SalesWarehouse : DataWarehouse<ISale>
    {
        [Inject] private IGameStaticModel _gameStaticModel;

        protected override bool ResolveReferences(ISale model)
        {
            model.InApp = _gameStaticModel.GetInApp(model.InAppId);
            return model.InApp != null;
        }
    }
}
