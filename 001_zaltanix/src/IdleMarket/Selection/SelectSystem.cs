using UnityEngine;

namespace Zaltanix.IdleMarket.Selection
{
    /// <summary>
    /// Which world objects the player may select: all (filter NONE), one kind only (the tutorial
    /// locks input to a generator type), or none (INVALID, while a popup is open). Disabled for good
    /// when the market scene is left.
    /// </summary>
    public class SelectSystem : MonoBehaviour
    {
        public SelectController.eType CurrentFilter { get; private set; } = SelectController.eType.NONE;

        public bool IsDisabled { get; private set; }

        public void Filter(SelectController.eType type)
        {
            CurrentFilter = type;
        }

        public void Unfilter()
        {
            CurrentFilter = SelectController.eType.NONE;
        }

        public void Disable()
        {
            IsDisabled = true;
        }
    }
}
