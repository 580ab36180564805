// Stand-in for the Facebook sign-in, sharing and stats service, which cannot be had here. Signing
// in makes a token locally; every post is kept in a list and logged, and goes nowhere else.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialConnect
{
    private static SocialConnect instance;
    private string accessToken;

    private List<string> posts = new List<string>();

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
        posts.Add(post);
        Host.Log("post " + post);
    }

    public bool IsLoggedIn()
    {
        return accessToken != null;
    }

    public void FBConnect(Action<bool> callback)
    {
        accessToken = Guid.NewGuid().ToString("N");
        Post("login");
        callback(true);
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
