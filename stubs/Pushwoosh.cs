// Stand-in for the Pushwoosh push notification plug-in: no push service is reached; the player's
// push command delivers a notification.
using System;

public class Pushwoosh
{
	public static Pushwoosh Instance { get; } = new Pushwoosh();

	public event Action<string> OnRegisteredForPushNotifications;
	public event Action<string> OnFailedToRegisteredForPushNotifications;
	public event Action<string> OnPushNotificationsReceived;

	public void Deliver(string payload)
	{
		if (OnPushNotificationsReceived != null) OnPushNotificationsReceived(payload);
	}
}
