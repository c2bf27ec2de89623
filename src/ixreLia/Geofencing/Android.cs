/*
 * Forwards geofence operations to static methods of one Java class through Unity's Android bridge.
 * The AndroidJavaClass handle is created by whichever method runs first and is reused afterwards.
 * Each method passes its arguments to a single Java call, with two exceptions: stopping the
 * service also deletes every fence, and the id query turns the returned array into a list.
 */
using System;

using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace ixreLia.Geofencing {

	public class Android {
		/// <summary>
		/// Shared by all methods and created lazily, so every method checks it for null before
		/// using it.
		/// </summary>
		private static AndroidJavaClass jc = null;

		public static void StartGeofenceBackgroundService() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("startService");
		}

		public static void StopGeofenceBackgroundService() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("stopService");
			// Stopping also wipes every fence, unlike DisableGeofenceBackgroundService, which
			// leaves them in place.
			RemoveAllGeofences ();
		}

		public static void EnableGeofenceBackgroundService() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("enableService");
		}

		public static void DisableGeofenceBackgroundService() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("disableService");
		}

		public static void SetSharedGeofenceInformation(
			string imageName,
			string title, Stream noMonsterImage, string noMonsterImagePath,
			string noMonsterMessage, string singleMonsterMessage, string twoMonsterMessage, string multipleMonstersMessage) {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			// The Java method takes its arguments by position: the image name, the title, then the
			// messages for zero, one, two and more monsters.
			jc.CallStatic ("saveSharedGeofenceInfo", imageName, title, 
				noMonsterMessage, singleMonsterMessage, twoMonsterMessage, multipleMonstersMessage);	
		}

		public static void CreateGeofence(
			string key, double longitude, double latitude, 
			double radius, int dwellTime, DateTime startTime,
			long duration, string monsterName, string monsterNameAfterWeek,
			int yearOfCreation, int monthOfCreation, int dayOfCreation,
			Stream imageFile, string imageName,
			Stream nextWeekImageFile, string nextWeekImageName) {
			
			// Narrowed to float for the Java call, so 50.25 passes as 50.25f and only values with
			// more than about seven significant digits lose precision.
			float r = (float)radius;
			int transitionEventFlags = 4; //FOR DWELL ONLY
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}

			// Latitude goes before longitude here, which is the reverse of this method's parameter
			// order.
			jc.CallStatic ("pushOneFenceToStorage", key, latitude, longitude, r, 
				duration, dwellTime, transitionEventFlags, monsterName, monsterNameAfterWeek, yearOfCreation, monthOfCreation, dayOfCreation);

		}

		public static void RemoveAllGeofencesInRange(int minKey, int maxKey) {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("deleteGeofencesFromStorageInRange", minKey, maxKey);
		}

		public static void RemoveAllGeofences() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("deleteGeofencesFromStorage");
		}

		public static void PrintAllGeofences() {
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			jc.CallStatic ("printAllGeofences");
		}

		public static List<string> GetAllGeofencesIds() {
			string[] geofences = null;
			if(jc == null) {
				jc = new AndroidJavaClass("com.ixrelia.geofencing.StartActivity");
			}
			geofences = jc.CallStatic<string[]> ("getAllGeofencesIds");
			List<string> ret = new List<string> ();
			// A null array from Java gives an empty list, so callers never receive null.
			if (geofences != null) {
				ret.AddRange (geofences);
			}
			return ret;
		}
	}
}
