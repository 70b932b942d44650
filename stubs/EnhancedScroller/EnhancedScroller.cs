// Stands in for the EnhancedScroller plug-in (EnhancedUI.EnhancedScroller): a scroller that asks its
// delegate for the cell count and the cell views, and recycles the cell views it made.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerCellView
    {
        string cellIdentifier { get; set; }
        int cellIndex { get; set; }
        int dataIndex { get; set; }
        bool active { get; set; }
        void RefreshCellView();
    }

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public IEnhancedScrollerDelegate Delegate { get; set; }

        // The visible cells, in data order (the stand-in shows every cell).
        private readonly List<IEnhancedScrollerCellView> _activeCells = new List<IEnhancedScrollerCellView>();
        private readonly List<IEnhancedScrollerCellView> _recycledCells = new List<IEnhancedScrollerCellView>();

        public IList<IEnhancedScrollerCellView> ActiveCellViews { get { return _activeCells; } }

        public void ReloadData()
        {
            foreach (IEnhancedScrollerCellView cell in _activeCells)
            {
                cell.active = false;
                ((Component)cell).gameObject.SetActive(false);
                _recycledCells.Add(cell);
            }
            _activeCells.Clear();
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                IEnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                _activeCells.Add(cell);
            }
        }

        /// <summary>A recycled view made from the same prefab, or a new copy of the prefab under the scroller.</summary>
        public IEnhancedScrollerCellView GetCellView(IEnhancedScrollerCellView cellPrefab)
        {
            Component prefab = (Component)cellPrefab;
            IEnhancedScrollerCellView cell = _recycledCells.Find(c => c.cellIdentifier == cellPrefab.cellIdentifier && c.GetType() == cellPrefab.GetType());
            if (cell != null)
            {
                _recycledCells.Remove(cell);
            }
            else
            {
                cell = (IEnhancedScrollerCellView)Object.Instantiate(prefab, transform, false);
                cell.cellIdentifier = cellPrefab.cellIdentifier;
            }
            ((Component)cell).gameObject.SetActive(true);
            return cell;
        }
    }
}
