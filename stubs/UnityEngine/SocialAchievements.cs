// Stand-in for Unity's Social achievements (Social.ReportProgress, Social.LoadAchievements,
// UnityEngine.SocialPlatforms.IAchievement): the platform's achievements are kept locally, on this
// machine; a report succeeds for a signed-in user and the load returns what was reported.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public class LocalAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed => percentCompleted >= 100.0;
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        private static readonly Dictionary<string, double> _reported = new Dictionary<string, double>();

        /// <summary>Sets an achievement's percent; fails for a user who has not signed in.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = Active.localUser.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
                lock (_reported) _reported[achievementID] = progress;
            callback?.Invoke(ok);
        }

        /// <summary>The reported achievements; null for a user who has not signed in.</summary>
        public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback)
        {
            if (!Active.localUser.authenticated) { callback?.Invoke(null); return; }
            SocialPlatforms.IAchievement[] list;
            lock (_reported)
                list = _reported.Select(kv => (SocialPlatforms.IAchievement)new SocialPlatforms.LocalAchievement { id = kv.Key, percentCompleted = kv.Value }).ToArray();
            callback?.Invoke(list);
        }
    }
}
