using Newtonsoft.Json;

namespace zaltanix.corebase
{
    /// <summary> JSON Leveling element. </summary>
    public class LevelingStaticModel
    {
        /// <summary> Read Only. ID from the element. </summary>
        [JsonProperty]
        public readonly string id;

        /// <summary> Protected member. Array of floats. </summary>
        [JsonProperty]
        protected float[] curve;

        /// <summary> Curve. Array of floats. Cannot be null. </summary>
        public float[] Curve
        {
            // Returns a copy so callers cannot change the shared curve; a missing curve throws.
            get { return (float[])curve.Clone(); }
        }
    }
}
