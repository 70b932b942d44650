/*
 * Keeps one ad id per platform in an asset. gameId picks the Android id only on Android.
 */
using UnityEngine;

namespace zaltanix.video
{
    [CreateAssetMenu(fileName = "IronSourceSettings", menuName = "Zaltanix/IronSource Settings")]
    public class IronSourceSettings : ScriptableObject
    {
        [SerializeField] private string androidGameId;
        [SerializeField] private string iosGameId;

        /// <summary>
        /// The ironsource id according to the configured operative system
        /// </summary>
        public string gameId
        {
            get
            {
                // Any other platform, including the editor, falls through to the iOS id.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return androidGameId;
                    default:
                        return iosGameId;
                }
            }
        }
    }
}
