/*
 * Collects ad network settings as internal constants, grouped by network and by platform (Android
 * and iOS, plus Amazon or WP for some networks), along with a reward count and a version number.
 * Every member is a compile-time const except Version, which is a static field set when the class
 * is first initialized.
 */
using UnityEngine;

namespace Elreno.Adrotator
{
	/// <summary>
	/// AdRotator ad network id settings
	/// </summary>
	internal class AdRotatorAdSettings
	{	
		// Get game ID from Unity dashboard at: 
		//
		// https://cloud.unity3d.com/login 
		//
		// Be sure that your Unity game ID match each AdNetworks below.
		
		internal const string iOS_Game_ID     			= "3";
		internal const string Android_Game_ID 			= "4";
		internal const string Amazon_Game_ID 			= "5";

		/// <summary>
		/// As a const, this value is written into each use when the code is compiled, so changing
		/// it takes effect only after the code that reads it is rebuilt.
		/// </summary>
		internal const int RewardPerVideo = 3;

		/// <summary>
		/// AdMob has four slots per platform: banner, interstitial, video and native banner. The
		/// Android and iOS values are independent, so each must be set for its own platform.
		/// </summary>
		internal const string Admob_Android_Banner_Id   			= "YOUR_ADMOB_ANDROID_BANNER_ID";
		internal const string Admob_Android_Interstitial_Id			= "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
		internal const string Admob_Android_Video_Id = "YOUR_ADMOB_ANDROID_VIDEO_ID";
		internal const string Admob_Android_Native_Banner_Id			= "YOUR_ADMOB_ANDROID_NATIVE_BANNER_ID";		
		internal const string Admob_iOS_Banner_Id           		= "YOUR_ADMOB_IOS_BANNER_ID";
		internal const string Admob_iOS_Interstitial_Id     		= "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
		internal const string Admob_iOS_Video_Id = "YOUR_ADMOB_IOS_VIDEO_ID";
		internal const string Admob_iOS_Native_Banner_Id			= "YOUR_ADMOB_IOS_NATIVE_BANNER_ID";


		
		internal const string Facebook_Android_Banner_Id   			= "YOUR_FACEBOOK_ANDROID_BANNER_ID";
		internal const string Facebook_Android_Interstitial_Id 		= "YOUR_FACEBOOK_ANDROID_INTERSTITIAL_ID";
		internal const string Facebook_iOS_Banner_Id           		= "YOUR_FACEBOOK_IOS_BANNER_ID";
		internal const string Facebook_iOS_Interstitial_Id     		= "YOUR_FACEBOOK_IOS_INTERSTITIAL_ID";
		internal const string Facebook_Android_Native_Id 			= "YOUR_FACEBOOK_ANDROID_NATIVE_ID";
		internal const string Facebook_iOS_Native_Id 				= "YOUR_FACEBOOK_IOS_NATIVE_ID";

		internal const string UnityAds_Android_Game_ID            	= "YOUR_UNITYADS_ANDROID_GAME_ID";
		/// <summary>
		/// Unlike the other entries, the zone names are the same on both platforms: "video" for the
		/// picture zone and "rewardedVideo" for the video zone. Changing one platform's constant
		/// leaves the other untouched.
		/// </summary>
		internal const string UnityAds_Android_Picture_Zone_Id 		= "video";
		internal const string UnityAds_Android_Video_Zone_Id = "rewardedVideo";
		internal const string UnityAds_iOS_Game_ID           		= "YOUR_UNITYADS_IOS_GAME_ID";
		internal const string UnityAds_iOS_Picture_Zone_Id 			= "video";
		internal const string UnityAds_iOS_Video_Zone_Id            = "rewardedVideo";

		/// <summary>
		/// Vungle takes a single ID per platform, and it is the only network here with a WP entry
		/// alongside Android and iOS.
		/// </summary>
		internal const string Vungle_Android_ID = "YOUR_VUNGLE_ANDROID_ID";
		internal const string Vungle_iOS_ID = "YOUR_VUNGLE_IOS_ID";
		internal const string Vungle_WP_ID = "YOUR_VUNGLE_WP_ID";

		internal const string Amazon_Android_AppKey = "YOUR_AMAZON_ANDROID_APP_KEY";
		internal const string Amazon_iOS_AppKey = "YOUR_AMAZON_IOS_APP_KEY";
		
		
		/// <summary>
		/// AdColony takes an app ID plus interstitial and video IDs for each of three platforms,
		/// Amazon included.
		/// </summary>
		internal const string AdColony_Android_App_ID = "YOUR_ADCOLONY_ANDROID_APP_ID";
		internal const string AdColony_Android_Interstitial_ID = "YOUR_ADCOLONY_ANDROID_INTERSTITIAL_ID";
		internal const string AdColony_Android_Video_ID = "YOUR_ADCOLONY_ANDROID_VIDEO_ID";
		
		internal const string AdColony_iOS_App_ID = "YOUR_ADCOLONY_IOS_APP_ID";
		internal const string AdColony_iOS_Interstitial_ID = "YOUR_ADCOLONY_IOS_INTERSTITIAL_ID";
		internal const string AdColony_iOS_Video_ID = "YOUR_ADCOLONY_IOS_VIDEO_ID";

		internal const string AdColony_Amazon_App_ID = "YOUR_ADCOLONY_AMAZON_APP_ID";
		internal const string AdColony_Amazon_Interstitial_ID = "YOUR_ADCOLONY_AMAZON_INTERSTITIAL_ID";
		internal const string AdColony_Amazon_Video_ID = "YOUR_ADCOLONY_AMAZON_VIDEO_ID";
		
		
		internal const string Fyber_Android_AppId = "YOUR_FYBER_ANDROID_APP_ID";
		internal const string Fyber_iOS_AppId = "YOUR_FYBER_IOS_APP_ID";

		internal const string MoPub_Android_Banner_Id = "YOUR_MOPUB_ANDROID_BANNER_ID";
		internal const string MoPub_Android_Interstitial_Id = "YOUR_MOPUB_ANDROID_INTERSTITIAL_ID";
		internal const string MoPub_Android_Video_Id = "YOUR_MOPUB_ANDROID_VIDEO_ID"; //rewarded video
		internal const string MoPub_iOS_Banner_Id = "YOUR_MOPUB_IOS_BANNER_ID";
		internal const string MoPub_iOS_Interstitial_Id = "YOUR_MOPUB_IOS_INTERSTITIAL_ID";
		internal const string MoPub_iOS_Video_Id = "YOUR_MOPUB_IOS_VIDEO_ID"; // rewarded video

		/// <summary>
		/// This is not a const: it is copied from LevelFactory.version when the class's static
		/// fields are initialized, so later changes to that field are not reflected here. Because
		/// it is not readonly, any code in the assembly can overwrite it.
		/// </summary>
		internal static int Version = LevelFactory.version;
	}
}
