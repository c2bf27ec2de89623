/*
 * Animates a pooled coin whenever it is not Disabled. It bobs gently, spins, and pulses its glow
 * in width. Glitter spawns a particle effect at the coin that removes itself after its particle
 * duration.
 */
using UnityEngine;

public class Coin : DroppableObject
{
	public GameObject coinContainer;
	public GameObject coinVisual;
	public GameObject coinGlow;

	public GameObject glitterPrefab;

	private float _animTime;

	private Vector3 _primaryGlowScale = Vector3.one;


	private void Start()
	{
		_primaryGlowScale = coinGlow.transform.localScale;
	}

	private void OnEnable()
	{
		// A random starting phase keeps coins shown together from moving in step.
		_animTime = UnityEngine.Random.Range(0f, 100f);
	}

	private void Update()
	{
		if( currentState == DropState.Disabled )
			return;

		_animTime += Time.deltaTime;

		//	Animate coin
		Vector3 coinPosition = coinContainer.transform.localPosition;
		coinPosition.y = Mathf.Sin(_animTime * Mathf.PI * 2.0f) * 0.05f;
		coinContainer.transform.localPosition = coinPosition;

		//	Animate pass2 rotation
		Vector3 visualRotation = coinVisual.transform.localEulerAngles;
		// One full turn per second.
		visualRotation.y = -_animTime * 360f;
		coinVisual.transform.localEulerAngles = visualRotation;


		//	Animate glow
		Vector3 glowScale = _primaryGlowScale;
		// The phase wraps twice per second, and cos(phase·2π+π) goes from -1 to 1 and back. The
		// width factor therefore runs from 0.45 at each half-second start to 1.0 at its middle.
		glowScale.x *= ((Mathf.Cos((_animTime % 1f * 2f % 1f) * Mathf.PI * 2f + Mathf.PI) + 1f) * 0.275f + 0.45f);
		coinGlow.transform.localScale = glowScale;
	}

	public void Glitter()
	{
		GameObject glitter = Instantiate(glitterPrefab, coinContainer.transform.position, Quaternion.identity) as GameObject;

		float glitterDestroyDelay = glitter.GetComponent<ParticleSystem>().duration;	//	Must be same as glitter's particle duration

		Destroy(glitter, glitterDestroyDelay);
	}
}
