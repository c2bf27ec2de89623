/*
 * Mirrors the static geofencing methods of Android with empty bodies. Every call returns without
 * doing anything, and the id query returns a new empty list. CrossPlatform does not call this
 * class.
 */
using System;

using System.IO;
using System.Collections.Generic;

namespace ixreLia.Geofencing {
	public class Fake {
		public static void StartGeofenceBackgroundService() {
		}

		public static void StopGeofenceBackgroundService() {
		}

		public static void EnableGeofenceBackgroundService() {
		}

		public static void DisableGeofenceBackgroundService() {
		}

		/// <summary>
		/// duration is an int here, matching CrossPlatform rather than Android's long.
		/// </summary>
		public static void CreateGeofence(
			string key, double longitude, double latitude, 
			double radius, int dwellTime, DateTime startTime,
			int duration, string monsterName, string monsterNameAfterWeek,
			int yearOfCreation, int monthOfCreation, int dayOfCreation,
			Stream imageFile, string imageName,
			Stream nextWeekImageFile, string nextWeekImageName) {
		}

		public static void RemoveAllGeofencesInRange(int minKey, int maxKey) {
		}

		public static void RemoveAllGeofences() {
		}

		public static void SetSharedGeofenceInformation(
			string imageName,
			string title, Stream noMonsterImage, string noMonsterImagePath,
			string noMonsterMessage, string singleMonsterMessage, string twoMonsterMessage, string multipleMonstersMessage) {
		}

		public static void PrintAllGeofences() {
		}

		public static List<string> GetAllGeofencesIds() {
			// A fresh empty list on every call, so callers can modify it without affecting later
			// results.
			List<string> ret = new List<string> ();
			return ret;
		}
	}
}
