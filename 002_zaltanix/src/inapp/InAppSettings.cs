/*
 * Asset of in-app purchase settings edited in the Unity inspector: a store public key, retry
 * timing, a purchase try count and a library logging switch, each exposed read-only.
 */
using UnityEngine;

namespace zaltanix.inapp
{
    [CreateAssetMenu(fileName = "InAppSettings", menuName = "Zaltanix/InApp Settings")]
    public class InAppSettings : ScriptableObject
    {
        [SerializeField]
        private string _googlePlayPublicKey;
        public string googlePlayPublicKey => _googlePlayPublicKey;

        [SerializeField]
        private float _initialRetryDelay = 1f;
        public float initialRetryDelay => _initialRetryDelay;

        [SerializeField]
        private float _delayPerAditionalRetry = .5f;
        public float delayPerAditionalRetry => _delayPerAditionalRetry;

        [SerializeField]
        private int _maxPurchaseTries = 1;
        public int maxPurchaseTries => _maxPurchaseTries;

        [SerializeField]
        private bool _enableLibraryLogs = false;
        /// <summary>
        /// Library logs can be on only in a debug build. In any other build this returns false,
        /// whatever the stored flag says.
        /// </summary>
        public bool enableLibraryLogs => Debug.isDebugBuild ? _enableLibraryLogs : false;
    }
}
