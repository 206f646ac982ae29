// Plain stand-in of the game-centre service (sign-in, leaderboards, achievements): it keeps
// everything in memory and writes to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameServerManager : Singleton_Normal<GameServerManager>
{
    private Dictionary<string, int> _boards = new Dictionary<string, int>();
    private Dictionary<string, float> _achievements = new Dictionary<string, float>();

    public bool IsWorking { get; private set; }

    // Signs the local player in.
    public void OpenServer()
    {
        IsWorking = true;
        Debug.Log("GameServer: signed in");
    }

    public void OpenServer(Action<bool> callback)
    {
        OpenServer();
        callback(true);
    }

    // Keeps each board's best score.
    public void SubmitScore(string board, int score)
    {
        int best;
        if (!_boards.TryGetValue(board, out best) || score > best)
        {
            _boards[board] = score;
        }
        Debug.Log("GameServer: score " + board + " " + score);
    }

    public void ShowAllLeaderBoards()
    {
        string text = "GameServer: leaderboards";
        foreach (KeyValuePair<string, int> board in _boards)
        {
            text += " " + board.Key + "=" + board.Value;
        }
        Debug.Log(text);
    }

    // 0, or 100 once unlocked.
    public float GetAchievementProgress(string id)
    {
        float progress;
        return _achievements.TryGetValue(id, out progress) ? progress : 0;
    }

    public void UnlockAchievement(string id)
    {
        _achievements[id] = 100;
        Debug.Log("GameServer: achievement " + id);
    }
}
