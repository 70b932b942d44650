/*
 * Adds an extension that returns a transform's direct children in sibling order; grandchildren are
 * not included, and a childless transform gives an empty array.
 */
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.SceneManagement;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public static class TransformExtensions
    {
        public static Transform[] GetAllChildPoints(this Transform transform)
        {
            var pointList = new Transform[transform.childCount];
            for (int i = 0; i < pointList.Length; i++)
            {
                pointList[i] = transform.GetChild(i);
            }

            return pointList;
        }
    }
}
