// Stand-in for Unity Ads (UnityEngine.Advertisements; ads: a plain stand-in). It shows nothing and reports the
// outcome it is set to: Finished unless a test sets another, or not ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // What the stand-in answers; set by tests.
        public static bool Ready = true;
        public static ShowResult Outcome = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return Ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Ads] " + placementId + ": " + Outcome);
            if (showOptions.resultCallback != null) showOptions.resultCallback(Outcome);
        }
    }
}
