using UnityEngine;

public static class Util
{
    public enum FontSizeMode
    {
        Medium, Big, Bigger
    }

    /// <summary>
    /// Font sizes follow the screen width, so text keeps its share of the screen on every device.
    /// </summary>
    public static int getFontSize(FontSizeMode mode)
    {
        switch (mode)
        {
            case FontSizeMode.Big: return Mathf.FloorToInt(Screen.width / 15f);
            case FontSizeMode.Bigger: return Mathf.FloorToInt(Screen.width / 12f);
            default: return Mathf.FloorToInt(Screen.width / 20f);
        }
    }

    public static string MD5(string text)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
        return System.Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// The store page where the player can rate the game, or an empty string where there is none.
    /// </summary>
    public static string GetRateLink()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (LevelFactory.IsForAmazon) return "amzn://apps/android?asin=B00DWZ3S90";
            if (LevelFactory.IsForSamsung) return "samsungapps://ProductDetail/com.FruitBump";
            return "market://details?id=com.FruitBump";
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "https://itunes.apple.com/us/app/fruit-bump/id674542013?ls=1&mt=8";
        }
        return string.Empty;
    }

    public static string GetAdvertisingId()
    {
        return string.Empty;
    }

    public static string GetVendorId()
    {
        return string.Empty;
    }
}
