/*
 * Inspector asset holding how many seconds a ranking stays fresh, 1800 by default, which
 * RankingController compares against realtimeSinceStartup.
 */
using UnityEngine;

namespace zaltanix.ranking
{
    [CreateAssetMenu(fileName = "RankingSettings", menuName = "Zaltanix/Ranking Settings")]
    public class RankingSettings : ScriptableObject
    {
        public float expirationDuration =>_expirationDuration;

        [SerializeField]
        protected float _expirationDuration = 1800f;
    }
}
