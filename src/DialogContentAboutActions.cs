/*
 * Shows three contact lines with click handlers that open the website, a pre-filled support email
 * and the privacy page. GetContentWidth fills in the translated texts and reports a fixed width of
 * 9.5. GetContentHeight centres the block when the dialog is wider than that.
 */
using UnityEngine;
using ixreLia.UI;

public class DialogContentAboutActions : DialogContentActionsBase
{
	public Text2D wwwText;
	public Text2D emailText;
	public Text2D privacyText;
	
	
	private float _realContentWidth = 9.5f;

	public override void SetContentParams(object contentParameters)
	{
		base.SetContentParams(contentParameters);
	}

	public void WwwClick (ITouchable sender, TouchAndMouse touch)
	{
		Application.OpenURL ("http://www.game-site.example");
	}

	public void EmailClick (ITouchable sender, TouchAndMouse touch)
	{
		// Falls back to a placeholder when no device id is stored yet.
		string deviceId = "new player";
		if(AllPersistentInfo.instance.userInfo.deviceId != null)
		{
			deviceId = AllPersistentInfo.instance.userInfo.deviceId;
		}
		// The subject carries the formatted version, the device id and the operating system.
		Application.OpenURL("mailto:support@studio.example?subject=" + EscapeURL("Regarding Monster Buster (v: " + AllPersistentInfo.FormattedVersion() + "; u: " + deviceId + "); pl: " + SystemInfo.operatingSystem.ToString() + ")"));
	}

	public void PolicyClick (ITouchable sender, TouchAndMouse touch)
	{
		Application.OpenURL ("http://www.studio.example/privacy");
	}
	
	public override float GetContentWidth()
	{
		wwwText.text = TranslationManager.instance.GetTranslationString("ABOUT_WWW") + " www.game-site.example";
		emailText.text = TranslationManager.instance.GetTranslationString("ABOUT_EMAIL") + " support@studio.example";
		privacyText.text = TranslationManager.instance.GetTranslationString("ABOUT_PRIVACY") + " www.studio.example/privacy";
		return _realContentWidth;
	}
	
	public override float GetContentHeight(float maxContentWidth)
	{
		if(maxContentWidth > _realContentWidth)
		{
			// Shifts right by half the spare width; e.g. 12 available gives (12 - 9.5) / 2 = 1.25.
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + (maxContentWidth - _realContentWidth) / 2, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		}
		
		return 2.2f;
	}
	
	private string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
