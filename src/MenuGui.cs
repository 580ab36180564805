using UnityEngine;

public class MenuGui : MonoBehaviour
{
    public static MenuGui current;
    public bool IsActive = true;

    public void ConnectFacebook()
    {
    }

    public void LogoutFacebook()
    {
    }

    public void UpdateFacebookConnectButton(bool connected)
    {
    }
}
