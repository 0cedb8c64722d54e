/*
 * Init subscribes three static handlers to the Pushwoosh instance's registration,
 * registration-failure and notification events. Each handler overwrites notificationText with a
 * status line plus the token, error or payload, then logs it. Until one of them fires, the text
 * keeps its initial message.
 */
using UnityEngine;

namespace Quatelix
{
	public class UtilPushwoosh
	{
		public UtilPushwoosh()
		{

		}
		
		public static string notificationText = "Pushwoosh is not initialized";

		public static void Init(){
			Pushwoosh.Instance.OnRegisteredForPushNotifications += onRegisteredForPushNotifications;
			Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += onFailedToRegisteredForPushNotifications;
			Pushwoosh.Instance.OnPushNotificationsReceived += onPushNotificationsReceived;
		}

		public static void onRegisteredForPushNotifications(string token){
			notificationText = "Received token: \n" + token;
			Debug.Log(notificationText);
		}

		public static void onFailedToRegisteredForPushNotifications(string error){
			notificationText = "Error ocurred while registering to push notifications: \n" + error;
			Debug.Log(notificationText);
		}

		public static void onPushNotificationsReceived(string payload){
			notificationText = "Received push notificaiton: \n" + payload;
			Debug.Log(notificationText);
		}
	}
}
