using System;
using Pathfinding;
using UnityEngine;
using Pathfinding.Util;
using UnityEngine.UI;

namespace Pathfinding.Voxels {
	
	
	/** A cell in the voxelized world during rasterization */
	public struct VoxelCell {
		/** First span in the cell */
		public VoxelSpan firstSpan;


		/** Linked list of spans sorted from bottom to top. */
		public void AddSpan (uint bottom, uint top, int area, int voxelWalkableClimb) {
			var s = new VoxelSpan(bottom, top, area);

			// Insert new span in the correct place

			if (firstSpan == null) {
				firstSpan = s;
				return;
			}

			// Walk the sorted list with prev trailing span, so the new span can be linked in after
			// the last span lying wholly below it.
			VoxelSpan prev = null, span = firstSpan;

			while (span != null) {
				// The last span we check cannot be a reachable span since the span we are inserting is above it
				if (span.bottom > s.top) {
					break;
				}

				if (span.top < s.bottom) { // Not touching
					prev = span;
					span = span.next;
				} else { // Touching, merge the spans
					if (span.bottom < bottom) s.bottom = span.bottom;
					if (span.top > top) s.top = span.top;

					// Select the minimum height of the spans that can be walked from
					if (Math.Abs((int)s.top - (int)span.top) <= voxelWalkableClimb) {
						s.area = System.Math.Max(s.area, span.area);
					}

					// Unlink old span

					var next = span.next;
					// Removing the merged span leaves prev unchanged, so later touching spans are
					// also merged into s.
					if (prev != null) prev.next = next;
					else firstSpan = next;

					span = next;
				}
			}

			// Insert new span after prev

			if (prev != null) {
				s.next = prev.next;
				prev.next = s;
			} else {
				s.next = firstSpan;
				firstSpan = s;
			}
		}

	}
}
