using UnityEngine;

/// <summary>
/// The menu scene's script, as far as the settings screens use it: they turn it off while they
/// are open, return to it, and hand it the Facebook sign-in and sign-out. While active it shows
/// the Facebook button in its connect state.
/// </summary>
public class MenuGui : MonoBehaviour
{
    public static MenuGui current;
    public bool IsActive = true;

    public Texture FacebookConnect;
    public Texture FacebookLogout;

    private bool facebookConnected;

    void Awake()
    {
        current = this;
        facebookConnected = SocialConnect.getInstance().IsLoggedIn();
    }

    void OnGUI()
    {
        if (!IsActive)
            return;
        GUI.DrawTexture(new Rect(Screen.width * 0.25f, Screen.height * 0.8f, Screen.width * 0.5f, Screen.width * 0.14f), facebookConnected ? FacebookLogout : FacebookConnect, ScaleMode.StretchToFill, true);
    }

    public void ConnectFacebook()
    {
        SocialConnect.getInstance().FBConnect(UpdateFacebookConnectButton);
    }

    public void LogoutFacebook()
    {
        SocialConnect.getInstance().Logout();
        UpdateFacebookConnectButton(false);
    }

    public void UpdateFacebookConnectButton(bool connected)
    {
        facebookConnected = connected;
    }
}
