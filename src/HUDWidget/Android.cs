/*
 * Fetches the current Unity Android activity through the static currentActivity field of the
 * UnityPlayer Java class.
 */
using UnityEngine;
namespace HUDWidget
{
	public class Android
	{
		static AndroidJavaClass GetUnityPlayer(){
			return new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}	
		
		public static AndroidJavaObject GetUnityActivity(){
			return GetUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
