/*
 * Implements achievements on iOS through Unity's Social API, with progress actually reported to
 * the platform. Game ids are mapped to native ids by the injected container, and reads go through
 * a cache of IAchievement entries that RefreshAchievements replaces after successful platform
 * calls. AddProgress reports the value, publishes AchievementProgressUpdatedEvent, reloads the
 * cache and then calls Unlock if the stored percentage has reached 100. A completing report
 * therefore publishes both events, in that order.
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
    public class iOSAchievementSystem : IAchievementSystem, IInitializable
    {
        // SERVICES REFERENCE

        private readonly IAchievementsContainer _achievementsContainer;
        private readonly IMessageBus _messageBus;

        /// <summary>
        /// Null until the first LoadAchievements callback delivers a non-null array; every read
        /// treats null as having no entries.
        /// </summary>
        private IAchievement[] _achievements;

        public iOSAchievementSystem(IAchievementsContainer achievementsContainer, IMessageBus messageBus)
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

            // Reports a full 100 percent. The true returned below only means the request was
            // issued, since the outcome arrives later in this callback.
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

        public bool AddProgress(string id, int progressDelta)
        {
            if (Social.Active.localUser.authenticated == false)
                return false;

            if (string.IsNullOrEmpty(id))
                return false;

            string nativeId = _achievementsContainer.GetAchivementNativeId(id);

            if (string.IsNullOrEmpty(nativeId))
                return false;

            // The integer is passed unchanged, converted to double, as the progress value.
            Social.ReportProgress(nativeId, progressDelta, success =>
            {
                if (success)
                {
                    _messageBus.Notify(new AchievementProgressUpdatedEvent(id, nativeId, progressDelta));
                    // Unlock is decided inside the refresh callback so that GetProgress reads the
                    // percentage just loaded. For example, a report that brings the stored value
                    // to 100.0 leads here to Unlock, which reports 100 again, publishes
                    // AchievementUnlockedEvent and triggers a second refresh.
                    this.RefreshAchievements(() =>
                    {
                        // If the current progress is now completed, then unlock the achievement
                        if (this.GetProgress(id) >= 100.0)
                        {
                            this.Unlock(id);
                        }
                    });
                }
            });

            return true;
        }

        public double GetProgress(string id)
        {
            if (Social.Active.localUser.authenticated == false)
                return 0.0;

            IAchievement achievement = this.FindAchievement(id);
            // Returns percentCompleted of the cached entry, or 0 when the user is unauthenticated,
            // the id is unmapped or the cache lacks it.
            return achievement?.percentCompleted ?? 0.0;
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
                    if (achievement.id == nativeId)
                        return achievement;
                }
            }

            return null;
        }

        /// <summary>
        /// onSuccess fires only once a non-null array has been stored. If the user is not
        /// authenticated or the load yields null, the cache is left as it was and the callback is
        /// never called, so AddProgress then never checks for completion.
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
    }
}
