// Stand-in for the analytics SDK: there is no analytics service here, so each event is logged.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            UnityEngine.Debug.Log("Analytics: " + progressionStatus + " " + progression01 + " / " + progression02 + " / " + progression03 + " score " + score);
        }
    }
}
