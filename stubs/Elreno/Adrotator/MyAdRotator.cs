// Stand-in for the AdRotator ad plug-in and the ad networks behind it, which cannot be had here.
// It always has a video ready; a video plays for a moment and then counts as watched, unless the
// player closes it early. Interstitials and videos are logged, nothing is shown.
using UnityEngine;

namespace Elreno.Adrotator
{
    public class MyAdRotator : MonoBehaviour
    {
        public static MyAdRotator current;

        public bool IsVideoPlaying;
        public bool VideoAdWatched;
        public bool ClosesVideoEarly;

        void Awake()
        {
            current = this;
            DontDestroyOnLoad(gameObject);
        }

        public void ShowInterstitials(bool force)
        {
            Host.Log("ad interstitial");
        }

        public bool IsVideoLoaded()
        {
            return true;
        }

        public void ShowVideo()
        {
            Host.Log("ad video");
            IsVideoPlaying = !ClosesVideoEarly;
            if (IsVideoPlaying)
            {
                Invoke("EndVideo", 0.3f);
            }
        }

        void EndVideo()
        {
            IsVideoPlaying = false;
            VideoAdWatched = true;
            Host.Log("ad video watched");
        }
    }
}
