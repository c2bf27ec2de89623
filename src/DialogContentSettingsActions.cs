using UnityEngine;
using System.Collections.Generic;
using ixreLia.UI;
using ixreLia.Audio;
using ixreLia.Permissions;
using ixreLia.Internal;
using PermissionsCrossPlatform = ixreLia.Permissions.CrossPlatform;
using LocationSettingsCrossPlatform = ixreLia.LocationSettings.CrossPlatform;

public class DialogContentSettingsActions : DialogContentActionsBase
{
	public HorizontalSlider2D musicSlider;
	public HorizontalSlider2D soundFXSlider;
	public GUIButton2D_Text languageSelectButton;
	public GameObject lanuageSelectContent;
	public GUIButton2D_Text reloadDataButton;
	public GameObject reloadDataContent;
	public GUIButton2D_SecondLayer locationServicesButton;
	public GameObject locationServicesContent;
	public GUIButton2D_SecondLayer generalNotificationsButton;
	public GameObject generalNotificationsContent;
	public GUIButton2D_SecondLayer locationNotificationsButton;
	public GameObject locationNotificationsContent;
	public GUIButton2D_SecondLayer fullScreenButton;
	public GameObject fullScreenContent;

	public List<Vector2> optionalPositions = new List<Vector2>();

	public Sprite tick_up;
	public Sprite tick_down;

	private List<GameObject> activePanels = new List<GameObject>();

	private int activeButtonCount;

    private System.Action hideDialog;

    void Start()
    {
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
    }

    void OnDestroy()
    {
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
		activePanels.Clear();
		Camera2DPositioner.onReposition -= OnReposition;
	}

	public override void SetContentParams(System.Object contentParameters)
	{
		base.SetContentParams(contentParameters);

        hideDialog = GetParameter<System.Action>(contentParameters, "hideDialog");

        musicSlider.sliderValue = AudioManager.instance.musicVolume;
		soundFXSlider.sliderValue = AudioManager.instance.soundVolume;

		activeButtonCount = 0;

		string languageCode = string.Empty;
		if (!string.IsNullOrEmpty(AllPersistentInfo.instance.language))
		{
			languageCode = AllPersistentInfo.instance.language;
		}
		else
		{
			languageCode = TranslationLoader.supportedLanguages[0].Item2;
		}
		string languageHumanSaysTheName = TranslationLoader.supportedLanguages.Find(x => x.Item2.Equals(languageCode)).Item1;
		languageSelectButton.topTextLayer.text = "<img>Flags/" + languageCode + "</img> " + languageHumanSaysTheName;

		#if UNITY_WEBGL
		reloadDataContent.SetActive(false);
		#endif

		if (AllPersistentInfo.supportsAR)
		{
			if(PermissionsCrossPlatform.IsPermissionGranted(PermissionsCrossPlatform.Permissions.ACCESS_FINE_LOCATION) == BasePermissionsManager.Result.GRANTED &&
				Input.location.isEnabledByUser)
			{
				ChangeLocationSettingsButton(true);
			}
			else
			{
				ChangeLocationSettingsButton(false);
			}
			activeButtonCount++;
			activePanels.Add(locationServicesContent);
		}
		else
		{
			locationServicesContent.SetActive(false);
		}
		
		if (SystemNotificationManager.IsNotificationsSupported())
		{
			ChangeLocationNotificationsButton(AllPersistentInfo.instance.locationNotifications);
			activeButtonCount++;
			activePanels.Add(locationNotificationsContent);
		}
		else
		{
			locationNotificationsContent.SetActive(false);
		}

		if (SystemNotificationManager.IsNotificationsSupported())
		{
			ChangeGeneralNotificationsButton(AllPersistentInfo.instance.generalNotifications);
			activeButtonCount++;
			activePanels.Add(generalNotificationsContent);
		}
		else
		{
			generalNotificationsContent.SetActive(false);
		}

		if (AllPersistentInfo.isWin10DesktopMode)
		{
			Camera2DPositioner.onReposition += OnReposition;
            ChangeFullScreenButton(Screen.fullScreen);
            activeButtonCount++;
			activePanels.Add(fullScreenContent);
		}
		else
		{
			fullScreenContent.SetActive(false);
		}

		for (var i = 0; i < activePanels.Count; i++)
		{
			activePanels[i].transform.localPosition = optionalPositions[i];
		}
	}

	public override float GetContentWidth()
    {
        return 10.9f;
    }

	public override float GetContentHeight(float maxContentWidth)
	{
		if (activeButtonCount == 0)
		{
			return 2.0f;
		}
		else if(activeButtonCount <= 2)
		{
			return 3.0f;
		}
		else
		{
			return 4.0f;
		}
	}

	void OnReposition()
	{
        ChangeFullScreenButton(Screen.fullScreen);
	}

	void OnApplicationFocusOrUnpause(bool activated)
	{
		if (activated)
		{
			if (AllPersistentInfo.supportsAR)
			{
				if(PermissionsCrossPlatform.IsPermissionGranted(PermissionsCrossPlatform.Permissions.ACCESS_FINE_LOCATION) == BasePermissionsManager.Result.GRANTED &&
					Input.location.isEnabledByUser)
				{
					ChangeLocationSettingsButton(true);
				}
				else
				{
					ChangeLocationSettingsButton(false);
				}
			}

			if (AllPersistentInfo.isWin10DesktopMode)
			{
				ChangeFullScreenButton(Screen.fullScreen);
			}
		}
	}

	public void MusicSliderChange(float newValue)
	{
		AudioManager.instance.musicVolume = newValue;
	}
	public void SoundFXSliderChange(float newValue)
	{
		AudioManager.instance.soundVolume = newValue;
	}

	public void ChangeLanguageClick(ITouchable sender, TouchAndMouse touch)
	{
		DialogsManager.instance.ShowDialogLanguageSelect(OnChangeLanguage);
	}

	public void ReloadDataClick(ITouchable sender, TouchAndMouse touch)
	{
        if (hideDialog != null) hideDialog();
        evriniaManagerMonoBehaviour.instance.StartCoroutine(ManageAccountInfoScreenActions.ReloadAllData());
	}

	public void ChangeLocationServicesClick(ITouchable sender, TouchAndMouse touch)
	{
		if(PermissionsCrossPlatform.IsPermissionGranted(PermissionsCrossPlatform.Permissions.ACCESS_FINE_LOCATION) == BasePermissionsManager.Result.GRANTED)
		{
			LocationSettingsCrossPlatform.ShowSettings();
		}
		else
		{
			PermissionsCrossPlatform.RequestPermission(PermissionsCrossPlatform.Permissions.ACCESS_FINE_LOCATION);
		}
	}
	
	public void GeneralNotificationsClick(ITouchable sender, TouchAndMouse touch)
	{
		AllPersistentInfo.instance.generalNotifications = !AllPersistentInfo.instance.generalNotifications;
		ChangeGeneralNotificationsButton(AllPersistentInfo.instance.generalNotifications);
	}

	public void LocationNotificationsClick(ITouchable sender, TouchAndMouse touch)
	{
		AllPersistentInfo.instance.locationNotifications = !AllPersistentInfo.instance.locationNotifications;
		ChangeLocationNotificationsButton(AllPersistentInfo.instance.locationNotifications);
	}

	public void ChangeFullScreenClick(ITouchable sender, TouchAndMouse touch)
	{
        if (Screen.fullScreen)
        {
            Screen.fullScreen = false;
            AllPersistentInfo.instance.lastTimeInFullScreen = false;
        }
        else
        {
            Screen.fullScreen = true;
            AllPersistentInfo.instance.lastTimeInFullScreen = true;
        }
        ChangeFullScreenButton(Screen.fullScreen);
	}

	void OnChangeLanguage(string languageCode)
	{
		if(AllPersistentInfo.instance.language != languageCode)
		{
            AllPersistentInfo.instance.language = languageCode;
            if (hideDialog != null) hideDialog();
            evriniaManagerMonoBehaviour.instance.StartCoroutine(ManageAccountInfoScreenActions.ReloadAllData());
		}
	}

	void ChangeLocationSettingsButton(bool result)
	{
		if(result == true)
		{
			locationServicesButton.secondLayer.sprite = tick_up;
			locationServicesButton.secondLayerDownSprite = tick_down;
			locationServicesButton.secondLayerUpSprite = tick_up;
		}
		else
		{
			locationServicesButton.secondLayer.sprite = null;
			locationServicesButton.secondLayerDownSprite = null;
			locationServicesButton.secondLayerUpSprite = null;
		}
	}
	
	void ChangeGeneralNotificationsButton(bool result)
	{
		if (result == true)
		{
			generalNotificationsButton.secondLayer.sprite = tick_up;
			generalNotificationsButton.secondLayerDownSprite = tick_down;
			generalNotificationsButton.secondLayerUpSprite = tick_up;
		}
		else
		{
			generalNotificationsButton.secondLayer.sprite = null;
			generalNotificationsButton.secondLayerDownSprite = null;
			generalNotificationsButton.secondLayerUpSprite = null;
		}
	}
	
	void ChangeLocationNotificationsButton(bool result)
	{
		if (result == true)
		{
			locationNotificationsButton.secondLayer.sprite = tick_up;
			locationNotificationsButton.secondLayerDownSprite = tick_down;
			locationNotificationsButton.secondLayerUpSprite = tick_up;
		}
		else
		{
			locationNotificationsButton.secondLayer.sprite = null;
			locationNotificationsButton.secondLayerDownSprite = null;
			locationNotificationsButton.secondLayerUpSprite = null;
		}
	}

    void ChangeFullScreenButton(bool result)
    {
        if (result == true)
        {
            fullScreenButton.secondLayer.sprite = tick_up;
            fullScreenButton.secondLayerDownSprite = tick_down;
            fullScreenButton.secondLayerUpSprite = tick_up;
        }
        else
        {
            fullScreenButton.secondLayer.sprite = null;
            fullScreenButton.secondLayerDownSprite = null;
            fullScreenButton.secondLayerUpSprite = null;
        }
    }
}
