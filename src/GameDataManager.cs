using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saved progress. RolerConfig holds '1' for each unlocked character, in RolerList order.
/// </summary>
[Serializable]
public class GameParam
{
    public bool isShowAds = true;
    public bool isMusic = true;
    public bool isSound = true;
    public int curSenceIndex;
    public string RolerConfig = new string('0', 24);
    public int curRoler;
    public int joystickType;
    public int resetTime;
    public int maxFly;
    public int maxBell;
    public int maxBig;
    public int curDis;
    public int maxDis;
    public int curSuger;
    public int maxSuger;
    public int addSuger;
    public bool hasNew;
    public int adsTime;
    public string language = "EN";
}

public class GameDataManager : Singleton_Normal<GameDataManager>
{
    public static GameParam gameParam = new GameParam();

    private string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "GameData.json"); }
    }

    /// <summary>
    /// Reads the saved file, or starts from the defaults when there is none.
    /// </summary>
    public void loadData()
    {
        gameParam = File.Exists(FilePath) ? JsonUtility.FromJson<GameParam>(File.ReadAllText(FilePath)) : new GameParam();
    }

    public void writeData()
    {
        File.WriteAllText(FilePath, JsonUtility.ToJson(gameParam));
    }
}
