/*
 * Holds references to one creature slot's icon, ownership marker and type badge, plus its creature
 * id, which is -1 until set.
 */
using System;
using UnityEngine;

public class CreatureSlotItem : MonoBehaviour
{
	public SpriteRenderer icon;

	public GameObject isOwnedGO;

	public GameObject typeIconGO;

	public SpriteRenderer typeIconBackground;

	public SpriteRenderer typeIcon;

	[NonSerialized]
	public int creatureId = -1;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
