using UnityEngine;

/// <summary>
/// Reports the total score to the platform's leaderboard.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
    public string leaderboardId;

    public void ReportScore(int score)
    {
        Social.ReportScore(score, leaderboardId, success =>
        {
            Debug.Log(success ? "Score reported: " + score : "Score not reported: " + score);
        });
    }
}
