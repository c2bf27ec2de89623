/*
 * Base per-object holder for the AR scanner, holding the GPS position, the visible-places index
 * and the visuals and UI objects the positioner toggles; subclasses override ActionClick.
 */
using UnityEngine;
using ixreLia.UI;
using System;

public class ARGyroObjectHolderController : MonoBehaviour
{
    /// <summary>
    /// x is passed as longitude and y as latitude to GPSWrapper's distance and azimuth calls.
    /// </summary>
    [NonSerialized]
    public Vector2 globalPosition = Vector2.zero;
    /// <summary>
    /// -1 until assigned at runtime; subclasses copy it into ScannerScreenActions on click.
    /// </summary>
    [NonSerialized]
    public int chosenIndexInAllVisiblePlacesList = -1;

    public Transform objectVisualHolder;
    public GameObject stuff3D;
    public GameObject actionButtonHolder;
    public GameObject stuff2D;
    public GameObject recognitionTarget;
    public Text2D recognitionTargetDistanceText;
    public GameObject directionArrow;
    public GameObject directionArrowDistanceTextObject;
    public Text2D directionArrowDistanceText;
    public GameObject goCloserInfo;

    public virtual void ActionClick(ITouchable sender, TouchAndMouse touch)
    { }
}
