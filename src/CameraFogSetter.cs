/*
 * Gives this camera its own fog without changing the scene's. OnPreRender saves the global
 * RenderSettings fog values into the revert fields and applies the public settings. OnPostRender
 * restores the saved values, so other cameras render with the scene's fog.
 */
using UnityEngine;

public class CameraFogSetter : MonoBehaviour
{	
	//this used to be Update method, but seems that just activating Unity fog doesn't do anything before OnPreRender() and OnPostRender() are called
	void OnPreRender()
	{
		revertFogState = RenderSettings.fog;
		revertFogColor = RenderSettings.fogColor;
		revertFogDensity = RenderSettings.fogDensity;
		revertFogMode = RenderSettings.fogMode;
		revertFogStartDistance = RenderSettings.fogStartDistance;
		revertFogEndDistance = RenderSettings.fogEndDistance;
			
		RenderSettings.fog = enableFog;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogMode = fogMode;
		// On these OpenGL device types the start and end distances are shortened by the near clip
		// plane, e.g. start 10 with a near plane of 0.3 becomes 9.7. Other graphics APIs get the
		// values unchanged.
		if(SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGL2 ||
		    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLCore ||
		    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 ||
		    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3)
		{
			RenderSettings.fogStartDistance = fogStartDistance - GetComponent<Camera>().nearClipPlane;
			RenderSettings.fogEndDistance = fogEndDistance - GetComponent<Camera>().nearClipPlane;
		}
		else
		{
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
		}
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = revertFogState;
		RenderSettings.fogColor = revertFogColor;
		RenderSettings.fogDensity = revertFogDensity;
		RenderSettings.fogMode = revertFogMode;
		RenderSettings.fogStartDistance = revertFogStartDistance;
		RenderSettings.fogEndDistance = revertFogEndDistance;
	}
		
	public bool enableFog = true;
	
	public Color fogColor = Color.black;
	public float fogDensity = 0.01f;
	public FogMode fogMode;
	public float fogStartDistance;
	public float fogEndDistance;
	
	/// <summary>
	/// These only mean something between an OnPreRender and its OnPostRender, where they hold the
	/// scene's fog values for that render.
	/// </summary>
	bool revertFogState;
	Color revertFogColor;
	float revertFogDensity;
	FogMode revertFogMode;
	float revertFogStartDistance;
	float revertFogEndDistance;
}
