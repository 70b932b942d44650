/*
 * Scroller cell that shows one building's id and reports a click on it to a callback the owner
 * supplies. SetData stores the building and writes its label, and SetCallback stores the listener.
 */
using TMPro;

using UnityEngine;

using EnhancedUI.EnhancedScroller;

namespace zaltanix.game.ui
{
    public class BuildingCellView : MonoBehaviour, IEnhancedScrollerCellView
    {
        public delegate void OnSelectedBuilding(zaltanix.buildings.Building building);

        public TextMeshProUGUI text;

        private zaltanix.buildings.Building _building;
        private OnSelectedBuilding _callback;
        public string cellIdentifier { get; set; }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active { get; set; }

        /// <summary>
        /// Dropping the callback on disable means a recycled or hidden cell cannot report to an old
        /// listener until SetCallback is called again.
        /// </summary>
        private void OnDisable()
        {
            _callback = null;
        }

        public void SetData(zaltanix.buildings.Building data)
        {
            _building = data;

            text.text = "Building " + _building.Id;
        }

        public void SetCallback(OnSelectedBuilding callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// A click before SetCallback, or after the cell is disabled, does nothing.
        /// </summary>
        public void OnCellViewClick()
        {
            if (_callback != null)
                _callback(_building);
        }

        public void RefreshCellView()
        {
        }
    }
}
