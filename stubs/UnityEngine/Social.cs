// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in as a
// local user on the machine; Authenticate succeeds with that user.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>The platform's local user: the account running the program.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _user = new LocalUser();
        public ILocalUser localUser => _user;

        private class LocalUser : ILocalUser
        {
            public string id { get; private set; } = "0";
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                id = Environment.UserName;
                callback?.Invoke(true, "");
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        private static SocialPlatforms.ISocialPlatform _active;

        public static SocialPlatforms.ISocialPlatform Active
        {
            get { return _active ?? (_active = new SocialPlatforms.Local()); }
            set { _active = value; }
        }

    }
}
