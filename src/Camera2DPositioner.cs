/*
 * Keeps an orthographic camera's view at least as tall as it would be at 16:9, enlarging the size
 * on narrower screens and moving the camera down by the growth, up to 1.5 units, so the top edge
 * stays put. The shift is shared through the static deltaY. changeView runs in Start and whenever
 * the pixel size changes, then calls every onReposition subscriber.
 */
using System;
using UnityEngine;

public class Camera2DPositioner : MonoBehaviour
{
	private float defaultRatio = (16f/9f);
	private float defaultPosY;
	private float defaultSize;
	
	private int prevPixelWidth;
	private int prevPixelHeight;
	
	static public float deltaY = 0;
	
	
	static private event Action _onReposition;
	static public event Action onReposition
	{
		add
		{
			_onReposition = (Action)Delegate.Combine(_onReposition, value);
			// New subscribers run at once, so they pick up the current deltaY without waiting for
			// a resize.
			value();
		}
		remove
		{
			_onReposition = (Action)Delegate.Remove(_onReposition, value);
		}
	}
	
	public void Awake()
	{
		deltaY = 0;
		defaultPosY = transform.localPosition.y;
		defaultSize = GetComponent<Camera>().orthographicSize;
		
		prevPixelWidth = GetComponent<Camera>().pixelWidth;
		prevPixelHeight = GetComponent<Camera>().pixelHeight;
	}
	
	public void Start()
	{
		float screenAspect = (float)GetComponent<Camera>().pixelWidth / GetComponent<Camera>().pixelHeight;
		
		changeView(screenAspect);
	}
	
	public void Update()
	{
		if(prevPixelWidth != GetComponent<Camera>().pixelWidth || prevPixelHeight != GetComponent<Camera>().pixelHeight)
		{ 
		   	//Update screen size caches
		   	prevPixelWidth = GetComponent<Camera>().pixelWidth;
		   	prevPixelHeight = GetComponent<Camera>().pixelHeight;

			float screenAspect = (float)prevPixelWidth / prevPixelHeight;
			changeView(screenAspect);
		}
		
		
		
	}
	
	private void changeView(float screenAspect)
	{
		// Example: size 5 at a 4:3 aspect gives 5 / 1.333 * 1.778 = 6.67, which is a deltaY of
		// 1.67, clamped to 1.5.
		GetComponent<Camera>().orthographicSize = Mathf.Max(defaultSize, defaultSize/screenAspect * defaultRatio);

		deltaY = GetComponent<Camera>().orthographicSize - defaultSize;
		deltaY = Mathf.Clamp(deltaY, 0, 1.5f);
		transform.localPosition = new Vector3(transform.localPosition.x, defaultPosY-deltaY, transform.localPosition.z);

		//Prevents releasing the event if no one subscribed to it.
		if(_onReposition != null)
		{
			_onReposition();
		}
	}
}
