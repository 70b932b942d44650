/*
 * Implements achievements on Android through Unity's Social API. Game ids are mapped to platform
 * ids by the injected container. Reads (IsUnlocked, GetProgress, FindAchievement) scan a cached
 * array filled by RefreshAchievements, which Initialize starts when Zenject initializes the
 * singleton. Until that asynchronous load returns, or whenever the local user is not
 * authenticated, reads report false, 0 or null. Unlock reports 100 percent and, only if the
 * platform confirms, publishes AchievementUnlockedEvent and reloads the cache.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using zaltanix.corebase;
using Zenject;

using Zaltanix.Frameworks.Achievements.Events;
using Zaltanix.Frameworks.Achievements.Model;

using Zaltanix.Messaging;

namespace Zaltanix.Frameworks.Achievements.Systems
{
    public class AndroidAchievementSystem : IAchievementSystem, IInitializable
    {
        // SERVICES REFERENCE

        private readonly IAchievementsContainer _achievementsContainer;
        private readonly IMessageBus _messageBus;

        /// <summary>
        /// Holds the last array returned by Social.LoadAchievements. It is null until the first
        /// non-null load and is replaced wholesale on each later one.
        /// </summary>
        private IAchievement[] _achievements;

        public AndroidAchievementSystem(IAchievementsContainer achievementsContainer, IMessageBus messageBus)
        {
            _achievementsContainer  = achievementsContainer;
            _messageBus             = messageBus;
        }

        public void Initialize()
        {
            this.RefreshAchievements();
        }

        public bool IsUnlocked(string id)
        {
            if (Social.Active.localUser.authenticated == false)
                return false;

            IAchievement achievement = this.FindAchievement(id);
            // A mapped id with no matching entry in the cache counts as locked.
            return achievement?.completed ?? false;
        }

        public bool Unlock(string id)
        {
            if (Social.Active.localUser.authenticated == false)
                return false;

            if (string.IsNullOrEmpty(id))
                return false;

            string nativeId = _achievementsContainer.GetAchivementNativeId(id);

            if (string.IsNullOrEmpty(nativeId))
                return false;

            // The callback runs after the platform answers, so the true returned below only means
            // the request was sent, not that it succeeded.
            Social.ReportProgress(nativeId, 100.0, success =>
            {
                if (success)
                {
                    _messageBus.Notify(new AchievementUnlockedEvent(id, nativeId));
                    this.RefreshAchievements();
                }
            });

            return true;
        }

        /// <summary>
        /// Runs the same authentication and id checks as Unlock and returns their outcome; nothing
        /// is reported to the platform here and no event is published.
        /// </summary>
        public bool AddProgress(string id, int progressDelta)
        {
            if (Social.Active.localUser.authenticated == false)
                return false;

            if (string.IsNullOrEmpty(id))
                return false;

            string nativeId = _achievementsContainer.GetAchivementNativeId(id);

            if (string.IsNullOrEmpty(nativeId))
                return false;

            return true;
        }

        public double GetProgress(string id)
        {
            if (Social.Active.localUser.authenticated == false)
                return 0.0;

            IAchievement achievement = this.FindAchievement(id);
            return achievement?.percentCompleted ?? 0.0;
        }

        /// <summary>
        /// onSuccess runs only after a non-null array has been stored, so callers can read fresh
        /// state inside it. An unauthenticated user or a null result leaves the old cache in place
        /// and skips the callback.
        /// </summary>
        private void RefreshAchievements(System.Action onSuccess = null)
        {
            if (Social.Active.localUser.authenticated)
            {
                Social.LoadAchievements((IAchievement[] achievements) =>
                {
                    // this method can silently return null, which means there is an error that should've been captured by GameCenter
                    // through authentication process

                    if (achievements != null)
                    {
                        _achievements = achievements;
                        onSuccess?.Invoke();
                    }
                });
            }
        }

        public IAchievement FindAchievement(string id)
        {
            if (Social.Active.localUser.authenticated == false)
                return null;

            if (string.IsNullOrEmpty(id))
                return null;

            string nativeId = _achievementsContainer.GetAchivementNativeId(id);

            if (string.IsNullOrEmpty(nativeId))
                return null;

            if (_achievements != null)
            {
                foreach (IAchievement achievement in _achievements)
                {
                    // Compares the cached entry's platform id, not the game id, against the mapped
                    // value; the first match wins.
                    if (achievement.id == nativeId)
                        return achievement;
                }
            }

            return null;
        }
    }
}
