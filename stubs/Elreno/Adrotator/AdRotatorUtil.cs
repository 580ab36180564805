// Stand-in for the AdRotator plug-in's device helper, which cannot be had here: the device id is
// made once and kept in PlayerPrefs.
using UnityEngine;

namespace Elreno.Adrotator
{
    public static class AdRotatorUtil
    {
        public static string GetDeviceId()
        {
            if (!PlayerPrefs.HasKey("device-id"))
            {
                PlayerPrefs.SetString("device-id", System.Guid.NewGuid().ToString("N"));
            }
            return PlayerPrefs.GetString("device-id");
        }
    }
}
