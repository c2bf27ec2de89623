/*
 * Start plays the sound and, when there is no Rigidbody, schedules destruction. For a projectile,
 * FinishProjectile runs once, from whichever comes first: the flight-time check in Update or a
 * trigger hit. It stops the body, spawns the splash, hides the renderers and only then schedules
 * destruction.
 */
using UnityEngine;
using ixreLia.Audio;

/// <summary>
/// One ability particle effect. Plays its sound and removes itself after lifetime. A projectile
/// (an effect with a Rigidbody) flies until it touches a collider or maxFlightTime passes, then
/// leaves its splash effect and reports hasProjectileFinished.
/// </summary>
public class ParticleEffectController : MonoBehaviour
{
    public float lifetime = 1.0f;
    public float maxFlightTime = 0.6f;

    /// <summary>
    /// The sound and splash names must be set before Start runs, because Start reads
    /// effectSoundName once.
    /// </summary>
    [System.NonSerialized]
    public string effectSoundName;
    [System.NonSerialized]
    public string projectileSplashEffectName;
    [System.NonSerialized]
    public string projectileSplashEffectSoundName;

    [System.NonSerialized]
    public GameObject projectileSplash;
    [System.NonSerialized]
    public bool hasProjectileFinished;

    private Rigidbody _projectileBody;
    private float _flightTime;

    private void Start()
    {
        PlayEffectSound(effectSoundName);

        _projectileBody = GetComponent<Rigidbody>();
        if (_projectileBody == null)
        {
            Destroy(gameObject, lifetime);
        }
    }

    private void Update()
    {
        if (_projectileBody == null || hasProjectileFinished)
        {
            return;
        }

        _flightTime += Time.deltaTime;
        if (_flightTime >= maxFlightTime)
        {
            FinishProjectile();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_projectileBody != null && !hasProjectileFinished)
        {
            FinishProjectile();
        }
    }

    private void FinishProjectile()
    {
        // This is set first, so that Update and OnTriggerEnter no longer call this method.
        hasProjectileFinished = true;
        _projectileBody.velocity = Vector3.zero;

        if (!string.IsNullOrEmpty(projectileSplashEffectName))
        {
            projectileSplash = VisualItemsLoader.LoadParticleEffect("Melee", projectileSplashEffectName, transform.position, transform.rotation);
            // The name is set right after loading, so the splash's own Start can play it.
            projectileSplash.GetComponent<ParticleEffectController>().effectSoundName = projectileSplashEffectSoundName;
        }

        // The renderers are hidden instead of destroying the object at once, so
        // hasProjectileFinished and projectileSplash stay readable for lifetime seconds more.
        foreach (Renderer projectileRenderer in GetComponentsInChildren<Renderer>())
        {
            projectileRenderer.enabled = false;
        }
        Destroy(gameObject, lifetime);
    }

    private static void PlayEffectSound(string soundName)
    {
        // Without the fight screen's linker instance, no sound plays.
        if (string.IsNullOrEmpty(soundName) || FightScreenToGameObjectLinker.instance == null)
        {
            return;
        }

        AudioPlayer audioPlayer = FightScreenToGameObjectLinker.instance.fight3D.GetComponent<Fight3DActions>().audioPlayer;
        if (audioPlayer == null)
        {
            return;
        }

        // A sound the player does not have yet is added before it plays.
        if (!audioPlayer.CanPlaySound(soundName))
        {
            audioPlayer.AddSound(soundName);
        }
        audioPlayer.PlaySound(soundName);
    }
}
