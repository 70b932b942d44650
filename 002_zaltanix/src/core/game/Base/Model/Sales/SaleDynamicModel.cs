/*
 * Dynamic sale data: id, linked in-app id, time window and description.
 */
namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SaleDynamicModel
    {
        public string id;
        public string in_app;
        public int start_time;
        public int end_time;
        public string sale_description;
    }
}
