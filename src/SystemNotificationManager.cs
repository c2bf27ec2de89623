using System;
using System.Collections.Generic;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// The OS's local notifications: a reminder for an idle player and one for when the monsters are
/// fully rested. Only Android has them, through the notifications plugin whose title
/// ixreLia.Notifications.Android holds.
/// </summary>
public static class SystemNotificationManager
{
	const string PLUGIN_CLASS = "com.ixrelia.notifications.NotificationsPlugin";
	const int IDLE_USER_ID = 1;
	const int MONSTERS_RESTED_ID = 2;
	const long IDLE_USER_AFTER_SECONDS = 3 * 24 * 3600;

	public static bool IsNotificationsSupported() {
		return Application.platform == RuntimePlatform.Android;
	}

	static void CallPlugin(string method, params object[] args) {
		if (!IsNotificationsSupported()) {
			return;
		}
		using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
			plugin.CallStatic(method, args);
		}
	}

	public static void RegisterNotificationBroadcastReceiver() {
		CallPlugin("registerBroadcastReceiver");
	}

	public static void CreateNotificationForIdleUser() {
		CallPlugin("scheduleNotification", IDLE_USER_ID, IDLE_USER_AFTER_SECONDS, ixreLia.Notifications.Android.notificationTitle, TranslationManager.instance.GetTranslationString("NOTIFICATION_IDLE_USER"));
	}

	public static void DeleteNotificationForIdleUser() {
		CallPlugin("cancelNotification", IDLE_USER_ID);
	}

	/// <summary>
	/// One notification for when the last tired monster has regained its full health.
	/// </summary>
	public static void CreateNotificationForMonsterResurections() {
		double secondsToFull = 0;
		foreach (OwnedMonster monster in AllPersistentInfo.instance.userOwnedMonsters_list) {
			monster.HealthRegen(false);
			if (monster.currentHealth < monster.maxHealth) {
				secondsToFull = Math.Max(secondsToFull, (monster.maxHealth - monster.currentHealth) / AllPersistentInfo.instance.restoreHealthPerSecond);
			}
		}
		if (secondsToFull > 0) {
			CallPlugin("scheduleNotification", MONSTERS_RESTED_ID, (long)Math.Ceiling(secondsToFull), ixreLia.Notifications.Android.notificationTitle, TranslationManager.instance.GetTranslationString("NOTIFICATION_MONSTERS_RESTED"));
		}
	}

	/// <summary>
	/// Health regenerates from the stored time anyway, so only the pending notification goes.
	/// </summary>
	public static void DeleteNotificationForMonsterResurections(List<OwnedMonster> monsters) {
		CallPlugin("cancelNotification", MONSTERS_RESTED_ID);
	}

	public static void ClearAllVisibleNotifications() {
		CallPlugin("clearAllNotifications");
	}

	public static void RemoveBadgeNumber() {
		CallPlugin("setBadgeNumber", 0);
	}
}
