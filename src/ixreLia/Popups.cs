using UnityEngine;

namespace ixreLia
{
	/// <summary>
	/// Native popups and the game's store page. On Android the popups plugin opens the Play Store
	/// app; elsewhere the store page opens in the browser.
	/// </summary>
	public static class Popups
	{
		static AndroidJavaClass _jc;
		static AndroidJavaClass jc {
			get {
				if (_jc == null) _jc = new AndroidJavaClass("com.ixrelia.popups.PopupsPlugin");
				return _jc;
			}
		}

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		static string storePageUrl {
			get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; }
		}

		static string _buttonOkText = "OK";
		static string _buttonCancelText = "Cancel";

		/// <summary>
		/// Caption of the native popups' confirm button.
		/// </summary>
		public static string buttonOkText {
			get { return _buttonOkText; }
			set {
				_buttonOkText = value;
				if (isAndroid) jc.CallStatic("setButtonTexts", _buttonOkText, _buttonCancelText);
			}
		}

		public static string buttonCancelText {
			get { return _buttonCancelText; }
			set {
				_buttonCancelText = value;
				if (isAndroid) jc.CallStatic("setButtonTexts", _buttonOkText, _buttonCancelText);
			}
		}

		public static void ShowMarketplace() {
			if (isAndroid) {
				jc.CallStatic("showMarketplace", Application.identifier);
			} else {
				Application.OpenURL(storePageUrl);
			}
		}

		/// <summary>
		/// Opens the page where the player rates the game; false when it could not be shown.
		/// </summary>
		public static bool ShowMarketplaceReview() {
			if (isAndroid) {
				return jc.CallStatic<bool>("showMarketplaceReview", Application.identifier);
			}
			Application.OpenURL(storePageUrl + "&showAllReviews=true");
			return true;
		}
	}
}
