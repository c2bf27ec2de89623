using UnityEngine;

/// <summary>
/// Background of the AR camera view. The device has no camera here, so it shows a blank texture; cameraFOV is the
/// vertical field of view the AR camera takes over.
/// </summary>
public class WebcamTextureApplier : MonoBehaviour
{
    public float cameraFOV = 60f;

    private static WebcamTextureApplier _instance;
    private Texture2D _blankTexture;

    public static WebcamTextureApplier instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<WebcamTextureApplier>();
            }
            return _instance;
        }
    }

    void Awake() {
        _instance = this;
    }

    void OnEnable() {
        Renderer background = GetComponent<Renderer>();
        if (background == null || background.material == null) {
            return;
        }
        if (_blankTexture == null) {
            _blankTexture = new Texture2D(2, 2);
        }
        background.material.mainTexture = _blankTexture;
    }

    void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
        if (_blankTexture != null) {
            Destroy(_blankTexture);
        }
    }
}
