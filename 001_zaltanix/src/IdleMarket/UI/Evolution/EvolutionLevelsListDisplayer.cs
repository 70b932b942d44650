/*
 * Each Show resets the row: node i is shown for level i and set inactive at once (0f), and nothing
 * stays active. Select and DeselectCurrent then move the active look by index, with _selectedIndex
 * remembering it. An index out of range is still stored but lights no node.
 */
namespace Zaltanix.IdleMarket.UI.Evolution
{
	using System.Collections.Generic;
	using Zaltanix.IdleMarket.Market;
	using UnityEngine;

	/// <summary>
	/// The row of evolution level icons under the overview: one node per level, the selected one
	/// shown active and the others inactive.
	/// </summary>
	public class EvolutionLevelsListDisplayer : DisplayerBase<MarketModel>
	{
		#region Editor Variables

		[SerializeField]
		private List<EvolutionLevelsListNodeDisplayer> _nodes = new List<EvolutionLevelsListNodeDisplayer>();

		#endregion Editor Variables

		#region Private Members

		/// <summary>
		/// -1 means no node is active; DeselectCurrent always returns to it.
		/// </summary>
		private int _selectedIndex = -1;

		#endregion Private Members

		#region Methods

		protected override void InitializeInternal()
		{
			foreach (EvolutionLevelsListNodeDisplayer node in _nodes)
			{
				node.Initialize();
			}
		}

		protected override void ShowInternal(MarketModel element)
		{
			for (int level = 0; level < _nodes.Count; level++)
			{
				_nodes[level].Show(level);
				// Passes 0f, where DeselectCurrent uses AsInactive's default, so the reset on Show
				// is immediate.
				_nodes[level].AsInactive(0f);
			}
		}

		public void DeselectCurrent()
		{
			if (_selectedIndex >= 0 && _selectedIndex < _nodes.Count)
			{
				_nodes[_selectedIndex].AsInactive();
			}

			_selectedIndex = -1;
		}

		public void Select(int index)
		{
			// The previous node is not made inactive here, so call DeselectCurrent first or two
			// nodes stay active.
			_selectedIndex = index;

			if (index >= 0 && index < _nodes.Count)
			{
				_nodes[index].AsActive();
			}
		}

		#endregion Methods
	}
}
