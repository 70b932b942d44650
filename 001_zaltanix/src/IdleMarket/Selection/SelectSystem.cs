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

        public SelectController Selected { get; private set; }

        /// <summary>
        /// Selects the object, deselecting the one before, unless the system is disabled or its
        /// filter refuses the object's type. False when refused.
        /// </summary>
        public bool Select(SelectController controller)
        {
            if (IsDisabled || (CurrentFilter != SelectController.eType.NONE && CurrentFilter != controller.type))
            {
                return false;
            }
            if (Selected != null && Selected != controller)
            {
                Selected.SetSelected(false);
            }
            Selected = controller;
            controller.SetSelected(true);
            return true;
        }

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
