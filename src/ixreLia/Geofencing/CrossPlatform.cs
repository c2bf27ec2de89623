/*
 * Gives one entry point for geofencing by sending each call straight to the Android bridge, with
 * no platform check. Parameters match the Android methods one for one, so Android's behaviour
 * applies in full. For example, stopping the service also clears the fences, and the id query
 * never returns null.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ixreLia.Geofencing {

	public static class CrossPlatform {

		public static void StartGeofenceBackgroundService() {
			Android.StartGeofenceBackgroundService ();
		}

		public static void StopGeofenceBackgroundService() {
			Android.StopGeofenceBackgroundService ();
		}

		public static void EnableGeofenceBackgroundService() {
			Android.EnableGeofenceBackgroundService ();
		}

		public static void DisableGeofenceBackgroundService() {
			Android.DisableGeofenceBackgroundService ();
		}

		public static void SetSharedGeofenceInformation(
			string imageName,
			string title, Stream noMonsterImage, string noMonsterImageName,
			string noMonsterMessage, string singleMonsterMessage, string twoMonsterMessage, string multipleMonstersMessage) {
			// noMonsterImageName fills Android's noMonsterImagePath parameter by position.
			Android.SetSharedGeofenceInformation (imageName, title, noMonsterImage, noMonsterImageName, noMonsterMessage, singleMonsterMessage, twoMonsterMessage, multipleMonstersMessage);
		}

		public static void CreateGeofence(
			string key, double longitude, double latitude, 
			double radius, int dwellTime, DateTime startTime,
			int duration, string monsterName, string monsterNameAfterWeek,
			int yearOfCreation, int monthOfCreation, int dayOfCreation,
			Stream imageFile, string imageName,
			Stream nextWeekImageFile, string nextWeekImageName) {
			// duration comes in as an int and widens implicitly to the long that
			// Android.CreateGeofence takes.
			Android.CreateGeofence (key, longitude, latitude, radius, dwellTime, startTime, duration, monsterName, monsterNameAfterWeek,
				yearOfCreation, monthOfCreation, dayOfCreation, imageFile, imageName, nextWeekImageFile, nextWeekImageName);
		}
		public static void RemoveAllGeofencesInRange(int minKey, int maxKey) {
			Android.RemoveAllGeofencesInRange (minKey, maxKey);
		}

		public static void RemoveAllGeofences() {
			Android.RemoveAllGeofences ();
		}

		public static void PrintAllGeofences() {
			Android.PrintAllGeofences ();
		}

		public static List<string> GetAllGeofencesIds() {
			// Returns Android's list as is, so the result is never null, even when there are no
			// fences.
			return Android.GetAllGeofencesIds ();
		}
	}
}
