using UnityEngine;
using System;
using ixreLia.UI;
using PersistentDataStructures;

public enum PlaceVisualSpotType
{
    Random,
    POI
}

/// <summary>
/// Marker of a place on the scanner map. A tap opens an info bubble (placeObjectSpotInfo) beside it with the place's
/// text, its distance and a search button that leads to the camera.
/// </summary>
public class MapVisualSpot : MonoBehaviour
{
    /// <summary>
    /// Info bubble prefab: a child "Text" (Text2D) and a child "SearchButton" (GUIButton2D).
    /// </summary>
    public GameObject placeObjectSpotInfoPrefab;

    [NonSerialized]
    public Place place;
    [NonSerialized]
    public PlaceVisualSpotType type;
    /// <summary>
    /// Distance to the player in kilometres.
    /// </summary>
    [NonSerialized]
    public float distance;
    [NonSerialized]
    public string text;
    [NonSerialized]
    public GameObject placeObjectSpotInfo;

    /// <summary>
    /// The scanner adds a spot at scale zero; it grows into view.
    /// </summary>
    void Start() {
        Go.to(transform, 0.3f, new GoTweenConfig().scale(1f, false).setEaseType(GoEaseType.BackOut));
    }

    public void ShowPlaceObjectSpotInfo(Action<ITouchable, TouchAndMouse> onSearchClick) {
        if (placeObjectSpotInfo == null) {
            placeObjectSpotInfo = (GameObject)Instantiate(placeObjectSpotInfoPrefab);
            placeObjectSpotInfo.transform.parent = transform.parent;
        }
        placeObjectSpotInfo.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.5f);

        Transform infoText = placeObjectSpotInfo.transform.Find("Text");
        if (infoText != null) {
            infoText.GetComponent<Text2D>().text = text + "\n" + Mathf.RoundToInt(distance * 1000f) + " m";
        }
        Transform searchButton = placeObjectSpotInfo.transform.Find("SearchButton");
        if (searchButton != null) {
            searchButton.GetComponent<GUIButton2D>().onClick = onSearchClick;
        }
    }
}
