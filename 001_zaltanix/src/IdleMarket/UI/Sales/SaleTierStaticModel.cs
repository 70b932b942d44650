using System;

namespace Zaltanix.IdleMarket.UI.Sales
{
    /// <summary>
    /// A sale tier of the static data, looked up by template id.
    /// </summary>
    [Serializable]
    public class SaleTierStaticModel
    {
    }
}
