// Stand-in for the Pushwoosh push notification plug-in: no push service is reached, so the
// registration that the player starts always fails; the player's push command delivers a notification.
using System;

public class Pushwoosh
{
	public static Pushwoosh Instance { get; } = new Pushwoosh();

	public event Action<string> OnRegisteredForPushNotifications;
	public event Action<string> OnFailedToRegisteredForPushNotifications;
	public event Action<string> OnPushNotificationsReceived;

	public void Register()
	{
		if (OnFailedToRegisteredForPushNotifications != null) OnFailedToRegisteredForPushNotifications("no push service is reachable");
	}

	public void Deliver(string payload)
	{
		if (OnPushNotificationsReceived != null) OnPushNotificationsReceived(payload);
	}
}
