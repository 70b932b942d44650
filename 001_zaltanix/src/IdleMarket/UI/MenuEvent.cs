/*
 * A serializable UnityEvent carrying a MarketMenu, so listeners can be assigned in the Inspector.
 */
using System;
using UnityEngine.Events;

namespace Zaltanix.IdleMarket.UI
{
    [Serializable]
    public class MenuEvent : UnityEvent<MarketMenu> { }
}
