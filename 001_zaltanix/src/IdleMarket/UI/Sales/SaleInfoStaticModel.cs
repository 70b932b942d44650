using System;

namespace Zaltanix.IdleMarket.UI.Sales
{
    /// <summary>
    /// How a sale is presented: popup colour (card type), the "xN" value and the research cards it gives.
    /// </summary>
    [Serializable]
    public class SaleInfoStaticModel
    {
        public int popup_color;
        public int x_value;
        public string[] card_ids = new string[0];
        public int[] card_amounts = new int[0];
    }
}
