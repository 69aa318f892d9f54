/*
 * Wraps PlayerPrefs with one getter and setter per saved value, so callers never build key
 * strings. Values shared by both modes use fixed keys. Last level, level score and level stars add
 * the game mode read from GameController.instance, and the score and star setters also take the
 * level from its currentLevelIndex. GameController.instance must therefore exist and hold the
 * right mode and level before they run. A missing key reads as 0, except the first-time count,
 * which reads as -2.
 */
using UnityEngine;

/// <summary>
/// The player's saved progress. Per-mode keys use the current game mode, as migrateToNewVersion
/// writes them.
/// </summary>
public static class PlayerPrefManager
{
    static string mode
    {
        get { return GameController.instance.gameMode; }
    }

    public static bool getPlayedBefore()
    {
        return PlayerPrefs.HasKey("playedBefore");
    }

    public static void setPlayedBefore()
    {
        PlayerPrefs.SetInt("playedBefore", 1);
    }

    public static bool getMigratedBefore()
    {
        return PlayerPrefs.HasKey("migratedBefore");
    }

    public static void setMigratedBefore()
    {
        PlayerPrefs.SetInt("migratedBefore", 1);
    }

    public static string getTotalScore()
    {
        return PlayerPrefs.GetInt("totalScore").ToString();
    }

    public static void setTotalScore(int score)
    {
        PlayerPrefs.SetInt("totalScore", score);
    }

    public static bool getNumbersToggle()
    {
        return PlayerPrefs.GetInt("numbersToggle") == 1;
    }

    public static void setNumbersToggle(bool on)
    {
        PlayerPrefs.SetInt("numbersToggle", on ? 1 : 0);
    }

    public static int getExtraHintCount()
    {
        return PlayerPrefs.GetInt("extraHintCount");
    }

    public static void setExtraHintCount(int count)
    {
        PlayerPrefs.SetInt("extraHintCount", count);
    }

    // -2: both tutorial steps ahead, -1: step 2 ahead, 0: done.
    public static int getFirstTimeCount()
    {
        return PlayerPrefs.GetInt("firstTimeCount", -2);
    }

    public static void setFirstTimeCount(int count)
    {
        PlayerPrefs.SetInt("firstTimeCount", count);
    }

    public static int getLastLevel()
    {
        return PlayerPrefs.GetInt("lastLevel_" + mode);
    }

    public static void setLastLevel(int level)
    {
        PlayerPrefs.SetInt("lastLevel_" + mode, level);
    }

    public static string getLevelScore(int level)
    {
        return PlayerPrefs.GetInt("levelScore_" + mode + "_" + level).ToString();
    }

    public static void setLevelScore(int score)
    {
        PlayerPrefs.SetInt("levelScore_" + mode + "_" + GameController.instance.currentLevelIndex, score);
    }

    public static int getLevelStarCount(int level)
    {
        return PlayerPrefs.GetInt("levelStarCount_" + mode + "_" + level);
    }

    /// <summary>
    /// With gameMode mode1 and currentLevelIndex 2, setLevelStarCount(3) writes
    /// levelStarCount_mode1_2 = 3, which getLevelStarCount(2) reads back for the LevelButton whose
    /// levelIndex is 2.
    /// </summary>
    public static void setLevelStarCount(int stars)
    {
        PlayerPrefs.SetInt("levelStarCount_" + mode + "_" + GameController.instance.currentLevelIndex, stars);
    }
}
