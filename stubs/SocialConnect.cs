// Stand-in for the Facebook sign-in, sharing and stats service, which cannot be had here. Every
// sign-in is the same player, whose id is made once and kept in player.txt beside the program; the
// token names that player. Every post is logged and goes nowhere else.
using System;
using System.IO;
using UnityEngine;

public class SocialConnect
{
    private static SocialConnect instance;
    private string accessToken;

    public static SocialConnect getInstance()
    {
        if (instance == null)
        {
            instance = new SocialConnect();
        }
        return instance;
    }

    void Post(string post)
    {
        Host.Log("post " + post);
    }

    public bool IsLoggedIn()
    {
        return accessToken != null;
    }

    public void FBConnect(Action<bool> callback)
    {
        accessToken = PlayerId() + "." + Guid.NewGuid().ToString("N");
        Post("login");
        callback(true);
    }

    static string PlayerId()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "player.txt");
        if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
        return File.ReadAllText(file);
    }

    public void Logout()
    {
        accessToken = null;
        Post("logout");
    }

    public string GetAccessToken()
    {
        return accessToken ?? string.Empty;
    }

    public void SubmitStats(int level, int score, int stars, bool completed, int seconds, int moves)
    {
        Post("stats level=" + level + " score=" + score + " stars=" + stars + " completed=" + completed + " seconds=" + seconds + " moves=" + moves);
    }

    public void SubmitScore(int score, int stars, int level)
    {
        Post("score level=" + level + " score=" + score + " stars=" + stars);
    }

    public void LevelCompleteShare(int level, int stars, int score)
    {
        Post("share level=" + level + " stars=" + stars + " score=" + score);
    }
}
