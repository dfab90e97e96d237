/*
 * Serializable description of one event: track, game type, difficulty, laps, opponents, time
 * limits, scenes to load before, after and on a loss, rewards and championship settings.
 * GameInfoData is an asset holding a list of such events. The copy constructor copies every field
 * one by one, including rating, which is hidden from the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class GameInfo
{
    public string gameID;
    public int trackIndex;
    public string gameType;
    public string difficulty;
    public int laps;
    public List<Opponent> oppList;
    public int time;
    public int startTime;
    public int eliminationTime;
    public string preScene;
    public string postScene;
    public string lostScene;
    public int xp;
    public int money;
    public bool isCompleted;
    public GameObject button;
    [HideInInspector]
    public int rating;
    //for championships
    public bool isChampionship;
    public int requiredPosition = 1;
    public int earnedXP = 1;
    public int earnedStar = 15;
    public string trackImage = "LapModeIcon";
    public string trackImage_d = "LapModeIcon_d";
    /// <summary>
    /// Leaves every field at its declared default.
    /// </summary>
    public GameInfo() { }
    public GameInfo(GameInfo gInfo)
    {
        this.gameID = gInfo.gameID;
        this.trackIndex = gInfo.trackIndex;
        this.gameType = gInfo.gameType;
        this.difficulty = gInfo.difficulty;
        this.laps = gInfo.laps;
        // Shares the same opponent list and not a copy.
        this.oppList = gInfo.oppList;
        this.time = gInfo.time;
        this.startTime = gInfo.startTime;
        this.eliminationTime = gInfo.eliminationTime;
        this.preScene = gInfo.preScene;
        this.postScene = gInfo.postScene;
        this.lostScene = gInfo.lostScene;
        this.xp = gInfo.xp;
        this.money = gInfo.money;
        this.isCompleted = gInfo.isCompleted;
        // The copy refers to the same button object as the source.
        this.button = gInfo.button;
        this.requiredPosition = gInfo.requiredPosition;
        this.earnedXP = gInfo.earnedXP;
        this.rating = gInfo.rating;
        this.trackImage = gInfo.trackImage;
        this.trackImage_d = gInfo.trackImage_d;
        this.isChampionship = gInfo.isChampionship;
        this.earnedStar = gInfo.earnedStar;
    }
}

public class GameInfoData : ScriptableObject
{
    public GameInfo[] gameList;
}
