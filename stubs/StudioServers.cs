// Stand-in for the studio's web servers, which cannot be had here: the update check
// (www.updates.example), which answers the version the studio has published for a platform page,
// and the save/load game pages (www.studio.example), which keep one saved game a player, the one
// that the sign-in token names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class StudioServers
{
    const string Secret = "YOUR_SHARED_SECRET";

    static Dictionary<string, int> published = new Dictionary<string, int>();
    static Dictionary<string, string[]> saves = new Dictionary<string, string[]>();
    static string savesFile;

    /// <summary>Starts both servers: nothing published; the saved games come from the file, or start empty and stay in memory without one.</summary>
    public static void Register(string file)
    {
        published.Clear();
        saves.Clear();
        savesFile = file;
        if (file != null && File.Exists(file))
            foreach (string[] words in File.ReadAllLines(file).Select(line => line.Split('\t')))
                saves[words[0]] = new[] { words[1], words[2] };
        Host.Server("www.updates.example", UpdateCheck);
        Host.Server("www.studio.example", SaveLoad);
    }

    /// <summary>Publishes a version on a platform page: "android", "samsung", "amazon" or "iphone".</summary>
    public static void Publish(string page, int version)
    {
        published[page] = version;
    }

    static string UpdateCheck(string path, Dictionary<string, string> form)
    {
        int version;
        return published.TryGetValue(Path.GetFileNameWithoutExtension(path), out version) ? version.ToString() : string.Empty;
    }

    public static string SaveLoad(string path, Dictionary<string, string> form)
    {
        string token = Field(form, "token"), time = Field(form, "time"), player = token.Split('.')[0];
        if (path.EndsWith("/save.php"))
        {
            string data = Field(form, "data");
            if (Field(form, "hash") != MD5(token + Secret + data + time + Field(form, "platform")))
                return "no";
            saves[player] = new[] { data, Field(form, "stars") };
            if (savesFile != null) File.WriteAllLines(savesFile, saves.Select(s => s.Key + "\t" + string.Join("\t", s.Value)));
            return "ok";
        }
        if (path.EndsWith("/load.php"))
        {
            string[] saved;
            if (Field(form, "hash") != MD5(token + Secret + time) || !saves.TryGetValue(player, out saved))
                return "no";
            string base64 = Convert.ToBase64String(Encoding.ASCII.GetBytes(saved[0]));
            return base64 + " " + MD5(base64 + Secret + time) + " " + saved[1];
        }
        return string.Empty;
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        string value;
        return form.TryGetValue(name, out value) ? value : string.Empty;
    }

    static string MD5(string text)
    {
        return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
