using UnityEngine;

/// <summary>
/// Renders the scene all black into a pooled render texture and shows that texture on a quad.
/// </summary>
public class ShadowCameraController : MonoBehaviour
{
    public Shader plainBlackShader;                 // The black color only shader we will use to render the occluder shadows.
    public Renderer shadowDisplayQuad;              // A quad that we will display the contents of the shadow render texture on the screen with.
    public int shadowTextureWidth;                  // The width of the shadow render texture.
    public int shadowTextureHeight;                 // The height of the shadow render texture.
    public int shadowTextureDepth;                  // The depth of the shadow render texture.

    // Start is called once before the first update.
    void Start()
    {
        // Render the scene with the shadow generation shader.  This will make everything in the scene black.
        GetComponent<Camera>().SetReplacementShader(plainBlackShader, "RenderType");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        // When the script/game object is enable, go ahead and create the render target for the shadow camera.
        RenderTexture shadowRenderTexture = null;
        // A pooled texture from GetTemporary must be returned with ReleaseTemporary, which
        // OnDisable does. OnEnable runs before Start, so the target exists before the replacement
        // shader is set.
        shadowRenderTexture = RenderTexture.GetTemporary(shadowTextureWidth, shadowTextureHeight, shadowTextureDepth);
        GetComponent<Camera>().targetTexture = shadowRenderTexture;
        // Assign the shadow map to my display quad so it can be seen on the screen.
        shadowDisplayQuad.material.mainTexture = shadowRenderTexture;
    }

    void OnDisable()
    {
        // When the script is disabled we need to release the render texture.
        RenderTexture.ReleaseTemporary(GetComponent<Camera>().targetTexture);
        // Cleared so the camera never renders into a texture that has gone back to the pool.
        GetComponent<Camera>().targetTexture = null;
    }
}
