// A plain stand-in of the Unity ad service (not the service): it shows no video and reports the
// result through the callback at once; Finished unless a test sets another result.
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
        static bool initialized;
        public static ShowResult result = ShowResult.Finished;

        public static void Initialize(string gameId) => initialized = true;

        public static bool IsReady() => initialized;

        public static void Show(string placementId, ShowOptions showOptions) => showOptions.resultCallback(result);
    }
}
