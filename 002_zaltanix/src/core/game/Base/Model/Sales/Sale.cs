/*
 * Sale model that reads its id and timing from the dynamic data set by AssociateWith, and its
 * price and warehouse check from a separately assigned InApp.
 */
using zaltanix.corebase;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class Sale: ISale
    {
        public string Id 
        {
            get => Data.id;
            set => Data.id = value;
        }
        public SaleDynamicModel Data { get; private set; }
        public string InAppId => Data.in_app;
        public InAppStaticModel InApp { get; set;}
        public int StartTime => Data.start_time;
        public int EndTime => Data.end_time;
        /// <summary>
        /// InApp must be set before this is read; IsWarehouseFilled also reads it directly.
        /// </summary>
        public float Price => InApp.pseudoprice;

        public virtual void AssociateWith(SaleDynamicModel data)
        {
            Data = data;
        }

        public bool IsWarehouseFilled(string resourceName)
        {
            return InApp.IsWarehouseFilled(resourceName);
        }
    }
}
