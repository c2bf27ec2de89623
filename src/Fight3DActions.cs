/*
 * Sets up and tears down the 3D fight scene. On enter it loads a fight background, parents it
 * under background, activates the shared fight3D object and keeps the background's renderers
 * hidden for one frame. On exit it deactivates fight3D and destroys that background. Calls must
 * pair: exit destroys the background that enter created. The spot transforms are only held here as
 * scene references.
 */
using UnityEngine;
using System.Collections;
using ixreLia.Audio;

public class Fight3DActions : MonoBehaviour
{
    public GameObject background;

    public AudioPlayer audioPlayer;

    //Player and enemy spots
    public Transform main3DCamera;

    public Transform playerSpot;
    public Transform playerCompanionSpot;
    public Transform enemySpot;
    public Transform enemyCompanionSpot;

    public Transform playerNumberEffectSpot;
    public Transform enemyNumberEffectSpot;

    public Transform playerMeleeEffectSpot;
    public Transform enemyMeleeEffectSpot;

    public Transform countdownSpot;

    /// <summary>
    /// Background instance owned by this component; it is set in Fight3DOnEnter and null after
    /// Fight3DOnExit.
    /// </summary>
    private GameObject _currBackgroundObject;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void Fight3DOnEnter ()
    {
        _currBackgroundObject = VisualItemsLoader.LoadFightBackground();
        _currBackgroundObject.transform.parent = this.background.transform;
        // The local transform is reset so the loaded background takes on the parent's placement,
        // whatever values the prefab carries.
        _currBackgroundObject.transform.localPosition = Vector3.zero;
        _currBackgroundObject.transform.localRotation = Quaternion.identity;
        _currBackgroundObject.transform.localScale = Vector3.one;

        FightScreenToGameObjectLinker.instance.fight3D.SetActive(true);

        StartCoroutine(ActivateBackgroundDelayed());
    }

    public void Fight3DOnExit ()
    {
        FightScreenToGameObjectLinker.instance.fight3D.SetActive (false);
        GameObject.Destroy(_currBackgroundObject);
        _currBackgroundObject = null;
    }

    private IEnumerator ActivateBackgroundDelayed()
    {
        // Renderers are collected once, so the same set disabled here is re-enabled after yield
        // return null, which resumes on the next frame.
        var backgroundRenderers = _currBackgroundObject.GetComponentsInChildren<Renderer>();
        foreach (var renderer in backgroundRenderers)
        {
            renderer.enabled = false;
        }

        yield return null;

        foreach (var renderer in backgroundRenderers)
        {
            renderer.enabled = true;
        }
    }
}
