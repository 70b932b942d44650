using zaltanix.corebase;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>
    /// A sale offered to the player: its server data and the in-app it sells.
    /// </summary>
    public interface ISale : IModel
    {
        string InAppId { get; }

        InAppStaticModel InApp { get; set; }

        int StartTime { get; }

        int EndTime { get; }

        float Price { get; }

        void AssociateWith(SaleDynamicModel data);

        bool IsWarehouseFilled(string resourceName);
    }
}
