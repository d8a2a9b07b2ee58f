// Stand-in for the Unity engine's Social API over Game Center (sign-in: a plain stand-in). The local user signs
// in at once; reported achievements are kept for this run, and the achievements UI writes them to the log.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        internal static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (localUser.authenticated) Achievements[achievementID] = progress;
            callback(localUser.authenticated);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("[Game Center] achievements:");
            foreach (KeyValuePair<string, double> achievement in Achievements)
            {
                Debug.Log("  " + achievement.Key + " " + achievement.Value + "%");
            }
        }
    }
}
