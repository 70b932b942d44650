/*
 * Marks one queue position in the scene and records whether it is occupied and by which
 * CarMovementView; Use and Free always set both fields together.
 */
using Zaltanix.IdleMarket.Cars;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
	public class ParkingQueueSlot : MonoBehaviour
	{
		public bool IsUsed = false;
		public int Index = 0;

		public Vector3 Position { get { return transform.position; } }
		public CarMovementView Car { get; private set; }

		public void Use(CarMovementView car)
		{
			IsUsed = true;
			Car = car;
		}

		public void Free()
		{
			IsUsed = false;
			Car = null;
		}

		/// <summary>
		/// In the editor, draws a 1-by-1 square on the XZ plane, red when occupied and green when
		/// free, plus a line to the occupying car.
		/// </summary>
		protected void OnDrawGizmos()
		{
			Gizmos.color = IsUsed ? Color.red : Color.green;
			float x = 0.5f;
			float z = 0.5f;
			var p1 = transform.position + new Vector3(x, 0, z);
			var p2 = transform.position + new Vector3(x, 0, -z);
			var p3 = transform.position + new Vector3(-x, 0, -z);
			var p4 = transform.position + new Vector3(-x, 0, z);
			Gizmos.DrawLine(p1, p2);
			Gizmos.DrawLine(p2, p3);
			Gizmos.DrawLine(p3, p4);
			Gizmos.DrawLine(p4, p1);
			if (IsUsed)
			{
				Gizmos.DrawLine(transform.position, Car.transform.position);
			}
		}
	}
}
