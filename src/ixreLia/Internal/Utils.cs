using System;

namespace ixreLia.Internal
{
	/// <summary>
	/// Decides whether the game's background music may play: not while another app was already
	/// playing music when the game became active.
	/// </summary>
	public static class Utils
	{
		public static event Action<bool> turnMusicOn;

		static bool _otherMusicWasPlaying;

		/// <summary>
		/// Checks other apps' music once per activation (the flag is cleared on unpause), since
		/// afterwards the playing music may be the game's own.
		/// </summary>
		public static void TryTurnMusicOn() {
			var android = Native.Android.instance;
			if (!android._isMusicActiveWasChecked) {
				android._isMusicActiveWasChecked = true;
				_otherMusicWasPlaying = android.IsMusicActive();
			}
			if (turnMusicOn != null) turnMusicOn(!_otherMusicWasPlaying);
		}
	}
}
