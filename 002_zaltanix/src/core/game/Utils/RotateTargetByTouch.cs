/*
 * Turns target about the world up axis while the pointer drags. Dragging 10 pixels to the right
 * rotates it by -10 degrees.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zaltanix.Core.Game.Utils
{
	public class RotateTargetByTouch : MonoBehaviour, IDragHandler
	{
		public GameObject target;
		
		public void OnDrag(PointerEventData eventData)
		{
			target.transform.Rotate(Vector3.up * -eventData.delta.x, Space.World);
		}
	}
}
