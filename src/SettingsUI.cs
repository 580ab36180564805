/*
 * Runs a settings panel. The volume buttons move the sound and music levels in steps of 20 within
 * 0–100, store them in PlayerPrefs and redraw the bar icons. Logout, save and load run as
 * coroutines that share one confirm window. Each coroutine clears IsActive, shows a message by
 * index through ShowConfirm, then polls until the window is hidden, and only then sets IsActive
 * back; meanwhile the flag makes the panel buttons ignore clicks. Save posts progress as a form
 * signed with MD5, and load checks the reply's signature and star total before writing it into
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elreno.Adrotator;
using UnityEngine;


public class SettingsUI : MonoBehaviour
{

    /// <summary>
    /// Bar icons, one for each 20 volume points; UpdateVolumeBars turns on the first volume / 20 of
    /// them.
    /// </summary>
    public GameObject[] SoundVolumes;
    public GameObject[] MusicVolumes;
    public GameObject ConfirmWindow;
    /// <summary>
    /// Messages are picked by index: 0 asks about logout, 1 asks about loading, 2 shows while a
    /// request runs, 3 follows a save reply of "ok", 4 follows a load reply other than "no", and 5
    /// marks any failure.
    /// </summary>
    public GameObject[] ConfirmMessages;
    /// <summary>
    /// Set false before each wait and set true only by AcceptConfirm, so hiding the window any
    /// other way counts as a refusal.
    /// </summary>
    bool confirmResult;
    public GameObject ConfirmYesButton;
    public GameObject ConfirmNoButton;
    /// <summary>
    /// Shown only once a save or load request has finished, with the yes and no buttons hidden.
    /// </summary>
    public GameObject ConfirmcloseButton;


    /// <summary>
    /// False while a confirm flow runs; every panel button except the confirm buttons returns early
    /// while it is false.
    /// </summary>
    bool IsActive = true;
    string SaveURL = "https://www.studio.example/fruitbump/server/save.php";
    string LoadURL = "https://www.studio.example/fruitbump/server/load.php";
    /// <summary>
    /// Mixed into each MD5 signature, both on sent forms and when checking a load reply.
    /// </summary>
    string secret = "YOUR_SHARED_SECRET";

    /// <summary>
    /// Each time the panel opens, hides the confirm window, restores its yes/no buttons and redraws
    /// the bars from the current volumes.
    /// </summary>
    void OnEnable()
    {
        UpdateVolumeBars();
        ConfirmWindow.SetActive(false);
        ConfirmcloseButton.SetActive(false);
        ConfirmYesButton.SetActive(true);
        ConfirmNoButton.SetActive(true);

    }

    /// <summary>
    /// Escape hides an open confirm window, which the waiting coroutine reads as a refusal;
    /// otherwise it closes the panel, which CloseSettings ignores while IsActive is false.
    /// </summary>
    void Update()
    {
        if (ConfirmWindow.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SoundManager.current.PlayClickSound();
                ConfirmWindow.SetActive(false);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseSettings();
            }
        }
    }

    public void OnConnectClick()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        MenuGui.current.ConnectFacebook();

    }

    public void OnLogoutClick()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        StartCoroutine(_OnLogoutClick());
    }

    /// <summary>
    /// Logout runs only if AcceptConfirm hid the window; IsActive stays false until the window is
    /// hidden by any route.
    /// </summary>
    IEnumerator _OnLogoutClick()
    {
        IsActive = false;
        ConfirmYesButton.SetActive(true);
        ConfirmNoButton.SetActive(true);
        ConfirmWindow.SetActive(true);
        ShowConfirm(0);
        confirmResult = false;

        while (ConfirmWindow.activeInHierarchy)
            yield return null;

        IsActive = true;
        if (confirmResult)
            MenuGui.current.LogoutFacebook();
        yield return null;



    }

    /// <summary>
    /// Hides every message and the close button, then shows one message. It also turns the window
    /// back on, so a result message reappears even if Escape hid the progress message.
    /// </summary>
    void ShowConfirm(int message)
    {
        for (int c = 0; c < ConfirmMessages.Length; c++)
            ConfirmMessages[c].SetActive(false);
        ConfirmcloseButton.SetActive(false);
        ConfirmWindow.SetActive(true);
        ConfirmMessages[message].SetActive(true);
    }

    public void AddSound()
    {
        if (!IsActive)
            return;
        // Steps of 20 clamped to 0–100 allow six levels; for example 100 + 20 stays 100. The new
        // value is stored under "Sound-Volume".
        LevelFactory.SoundVolume = Mathf.Clamp(LevelFactory.SoundVolume + 20, 0, 100);
        PlayerPrefs.SetInt("Sound-Volume", LevelFactory.SoundVolume);

        UpdateVolumeBars();
        SoundManager.current.PlayClickSound();
    }

    public void ReduceSound()
    {
        if (!IsActive)
            return;
        LevelFactory.SoundVolume = Mathf.Clamp(LevelFactory.SoundVolume - 20, 0, 100);
        PlayerPrefs.SetInt("Sound-Volume", LevelFactory.SoundVolume);

        UpdateVolumeBars();
        SoundManager.current.PlayClickSound();
    }

    public void AddMusic()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        LevelFactory.MusicVolume = Mathf.Clamp(LevelFactory.MusicVolume + 20, 0, 100);
        PlayerPrefs.SetInt("Music-Volume", LevelFactory.MusicVolume);
        UpdateVolumeBars();
    }

    public void ReduceMusic()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        LevelFactory.MusicVolume = Mathf.Clamp(LevelFactory.MusicVolume - 20, 0, 100);
        PlayerPrefs.SetInt("Music-Volume", LevelFactory.MusicVolume);
        UpdateVolumeBars();

    }

    public void CloseSettings()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        gameObject.SetActive(false);

    }

    /// <summary>
    /// Both volumes are ints, so volume / 20 is already whole before Ceil. For example, 60 gives 3,
    /// which turns on bars 0–2 and turns off the rest.
    /// </summary>
    void UpdateVolumeBars()
    {
        float count = Mathf.Ceil(LevelFactory.SoundVolume / 20);
        for (int c = 0; c < SoundVolumes.Length; c++)
        {
            if (c < count)
                SoundVolumes[c].SetActive(true);
            else
                SoundVolumes[c].SetActive(false);

        }
        count = Mathf.Ceil(LevelFactory.MusicVolume / 20);
        for (int c = 0; c < MusicVolumes.Length; c++)
        {
            if (c < count)
                MusicVolumes[c].SetActive(true);
            else
                MusicVolumes[c].SetActive(false);
        }

    }

    /// <summary>
    /// Unlike the panel buttons, the confirm buttons skip the IsActive check, because they must
    /// work while a flow holds it false.
    /// </summary>
    public void RejectConfirm()
    {
        SoundManager.current.PlayClickSound();
        confirmResult = false;
        ConfirmWindow.SetActive(false);
    }
    public void AcceptConfirm()
    {
        SoundManager.current.PlayClickSound();
        confirmResult = true;
        ConfirmWindow.SetActive(false);
    }

    /// <summary>
    /// Used on a save or load result: hides the window and turns the yes/no buttons back on for the
    /// next question.
    /// </summary>
    public void CloseConfirm()
    {
        SoundManager.current.PlayClickSound();
        ConfirmWindow.SetActive(false);
        ConfirmYesButton.SetActive(true);
        ConfirmNoButton.SetActive(true);
        ConfirmcloseButton.SetActive(false);
    }

    /// <summary>
    /// When not logged in, the save waits for a connect attempt; if that fails nothing more
    /// happens, and IsActive was never changed.
    /// </summary>
    public void OnSaveGameClick()
    {

        if (!IsActive)
            return;

        SoundManager.current.PlayClickSound();

        if (SocialConnect.getInstance().IsLoggedIn())
        {

            StartCoroutine(SaveGame());
        }
        else
        {
            SocialConnect.getInstance().FBConnect((bool result) =>
            {
                if (result)
                {
                    MenuGui.current.UpdateFacebookConnectButton(true);
                    StartCoroutine(SaveGame());
                }
            });
        }
    }

    IEnumerator SaveGame()
    {
        IsActive = false;
        // The progress message is shown with no answer buttons, so only Escape can hide it during
        // the request.
        ConfirmYesButton.SetActive(false);
        ConfirmNoButton.SetActive(false);
        ShowConfirm(2);
        // Progress is packed as "ruby:N;" plus "levelK:<stored string>;" for each level from 1 to
        // MaxLevels that has stars. For example, 12 rubies with only level 1 starred gives
        // "ruby:12;level1:<stored>;".
        string data = "ruby:" + LevelFactory.RubyCount + ";";

        for (int c = 0; c < LevelFactory.MaxLevels; c++)
        {
            if (LevelFactory.GetLevelResult(c + 1).stars > 0)
            {
                data += "level" + (c + 1) + ":" + PlayerPrefs.GetString("level-" + (c + 1), string.Empty) + ";";
            }
        }

        string accessToken = SocialConnect.getInstance().GetAccessToken();
        // Formatted in the current culture and sent exactly as hashed, since the same string is
        // both signed and posted.
        string time = DateTime.Now.ToString();
        string platform = "android";
        // The signed text is token, secret, data, time and platform joined in that order.
        string hash = Util.MD5(accessToken + secret + data + time + platform);
        WWWForm form = new WWWForm();

        form.AddField("token", accessToken);
        form.AddField("platform", platform);
        form.AddField("hash", hash);
        form.AddField("data", data);
        form.AddField("time", time);
        form.AddField("stars", LevelFactory.getTotalStars());
        form.AddField("version", LevelFactory.version);
        form.AddField("random", AdRotatorUtil.GetDeviceId());
        form.AddField("advertid", Util.GetAdvertisingId());
        form.AddField("vendorid", Util.GetVendorId());

        WWW www = new WWW(SaveURL, form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            if (www.text == "ok")
            {
                ShowConfirm(3);
            }
            else
            {
                ShowConfirm(5);
            }
        }
        else
        {
            ShowConfirm(5);
        }
        www.Dispose();
        // Only now can the user dismiss the result; IsActive returns after they do.
        ConfirmcloseButton.SetActive(true);

        while (ConfirmWindow.activeInHierarchy)
            yield return null;
        IsActive = true;



    }

    public void OnLoadGameClick()
    {
        if (!IsActive)
            return;
        SoundManager.current.PlayClickSound();
        if (SocialConnect.getInstance().IsLoggedIn())
        {
            StartCoroutine(_OnLoadGameClick());
        }
        else
        {
            SocialConnect.getInstance().FBConnect((bool result) =>
            {
                if (result)
                {
                    StartCoroutine(_OnLoadGameClick());
                    MenuGui.current.UpdateFacebookConnectButton(true);
                }
            });
        }
    }
    /// <summary>
    /// First asks for confirmation. The request is sent only if AcceptConfirm hid the window, and
    /// IsActive stays false until the final window is hidden.
    /// </summary>
    IEnumerator _OnLoadGameClick()
    {

        IsActive = false;

        ConfirmYesButton.SetActive(true);
        ConfirmNoButton.SetActive(true);
        ConfirmWindow.SetActive(true);
        ShowConfirm(1);
        confirmResult = false;

        while (ConfirmWindow.activeInHierarchy)
            yield return null;

        if (confirmResult)
        {
            ConfirmYesButton.SetActive(false);
            ConfirmNoButton.SetActive(false);
            ShowConfirm(2);
            string time = DateTime.Now.ToString();

            string accessToken = SocialConnect.getInstance().GetAccessToken();
            // Unlike a save, the request signs only the token, secret and time.
            string hash = Util.MD5(accessToken + secret + time);
            WWWForm form = new WWWForm();

            form.AddField("token", accessToken);
            form.AddField("hash", hash);
            form.AddField("time", time);
            form.AddField("version", LevelFactory.version);
            form.AddField("stars", LevelFactory.getTotalStars());
            WWW www = new WWW(LoadURL, form);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (www.text == "no")
                {
                    ShowConfirm(5);
                }
                else
                {
                    ShowConfirm(4);

                    // An accepted reply has three space-separated parts: a Base64 payload, its MD5
                    // signature and the server's star total.
                    string[] words = www.text.Split(' ');
                    if (words.Length == 3)
                    {

                        int loadedStars = 0;
                        int.TryParse(words[2], out loadedStars);
                        // If local progress has more stars than the server copy, local data is
                        // kept and failure is shown. Otherwise the payload must hash with the
                        // secret and the sent time to equal the second part.
                        if (LevelFactory.getTotalStars() > loadedStars)
                            ShowConfirm(5);
                        else if (Util.MD5(words[0] + secret + time) == words[1])
                        {

                            // Decodes as ASCII into the same "ruby:N;levelK:...;" form that
                            // SaveGame builds.
                            string data = System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(words[0]));

                            string[] datawords = data.Split(';');
                            int lastLevel = 0;
                            for (int c = 0; c < datawords.Length; c++)
                            {

                                // Rubies are only raised, never lowered; a failed parse leaves 0,
                                // which never exceeds the current count.
                                if (datawords[c].StartsWith("ruby"))
                                {
                                    string[] vals = datawords[c].Split(':');
                                    int ruby;
                                    int.TryParse(vals[1], out ruby);
                                    if (ruby > LevelFactory.RubyCount)
                                    {
                                        LevelFactory.RubyCount = ruby;
                                        PlayerPrefs.SetInt("ruby", ruby);
                                    }
                                }
                                if (datawords[c].StartsWith("level"))
                                {
                                    string[] res = datawords[c].Split(':');
                                    int level = 0;
                                    // Substring(5) strips "level", so "level12:abc" stores "abc"
                                    // under "level-12" and may raise lastLevel to 12.
                                    int.TryParse(res[0].Substring(5), out level);
                                    PlayerPrefs.SetString("level-" + level, res[1]);
                                    if (lastLevel < level)
                                        lastLevel = level;
                                }

                            }
                            // Unlocks one past the highest loaded level; for example, levels 1 and
                            // 3 give 4, and no level entries give 1. The game data is then
                            // reloaded and the prefs flushed.
                            PlayerPrefs.SetInt("levels", lastLevel + 1);
                            LevelFactory.LoadGameData();
                            PlayerPrefs.Save();
                        }
                        else
                            ShowConfirm(5);
                    }
                    else
                        ShowConfirm(5);
                }
            }
            else
            {
                ShowConfirm(5);
            }
            www.Dispose();
            ConfirmcloseButton.SetActive(true);
        }

        // Also reached on a refusal, when the window is already hidden and the loop ends at once.
        while (ConfirmWindow.activeInHierarchy)
            yield return null;
        IsActive = true;
        yield return null;



    }
}
