/*
 * Animates a pooled bomb whenever it is not Disabled. The container bobs and squashes on one sine
 * wave while the visual spins. Explode spawns a particle effect that removes itself when its
 * particles finish.
 */
using UnityEngine;

public class Bomb : DroppableObject
{
	public GameObject bombContainer;
	public GameObject bombVisual;

	public GameObject explosionPrefab;

	private float _animTime;

	private Vector3 _primaryBombScale = Vector3.one;


	private void Start()
	{
		_primaryBombScale = bombContainer.transform.localScale;
	}

	private void Update()
	{
		if( currentState == DropState.Disabled )
			return;

		_animTime += Time.deltaTime;

		//	Animate bomb
		Vector3 bombPosition = bombContainer.transform.localPosition;
		// The sine runs at 1.5 cycles per second, so one bob lasts 2/3 of a second with an
		// amplitude of 0.25.
		bombPosition.y = Mathf.Sin(_animTime * Mathf.PI * 3.0f) * 0.25f;
		bombContainer.transform.localPosition = bombPosition;

		//	Animate scale
		Vector3 bombScale = _primaryBombScale;
		// This is the same sine as the bob, so y scale runs from 0.85 to 1.15. X and z are divided
		// by the same factor, so the bomb is tallest and thinnest at the top of each bob.
		float scaleFactor = Mathf.Sin(_animTime * Mathf.PI * 3.0f) * 0.15f + 1f;
		if( scaleFactor != 0f )
		{
			bombScale.x /= scaleFactor;
			bombScale.z /= scaleFactor;
		}
		bombScale.y *= scaleFactor;
		bombContainer.transform.localScale = bombScale;

		//	Animate pass2 rotation
		Vector3 visualRotation = bombVisual.transform.localEulerAngles;
		// Spins at 270 degrees per second.
		visualRotation.y = -_animTime * (360f * 1.5f) * 0.5f;
		bombVisual.transform.localEulerAngles = visualRotation;
	}

	public void Explode()
	{
		GameObject explosion = Instantiate(explosionPrefab, bombContainer.transform.position, Quaternion.identity) as GameObject;

		float explosionDestroyDelay = explosion.GetComponent<ParticleSystem>().duration;	//	Must be same as explosion's particle duration

		Destroy(explosion, explosionDestroyDelay);
	}
}
