// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad is ever ready, unless a test's own call
// makes one ready with the result it will give. Nothing else may make it ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static ShowResult? ready;

        // For tests only: the next ad is ready and ends with this result.
        public static void MakeReadyForTest(ShowResult result) => ready = result;

        public static bool IsReady(string placementId) => ready != null;

        public static void Show(string placementId, ShowOptions options)
        {
            if (ready == null) return;
            ShowResult result = ready.Value;
            ready = null;
            options.resultCallback?.Invoke(result);
        }
    }
}
