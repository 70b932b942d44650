namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null for plain references and, through Unity's equality, for destroyed objects.
        /// </summary>
        public static bool IsNull(this object obj)
        {
            if (obj is UnityEngine.Object unityObject)
            {
                return unityObject == null;
            }

            return obj == null;
        }
    }
}
