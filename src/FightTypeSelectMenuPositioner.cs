/*
 * Lays out the fight-type menu buttons each time it is enabled, according to whether AR and
 * network play are supported. With both, all three buttons show at the three-item positions. With
 * AR only, the network button is hidden and seek and quick fight take the two-item positions. With
 * network only, seek is hidden and quick fight takes the first two-item slot and is mirrored
 * horizontally. OnDisable undoes that mirroring, so enable and disable must alternate for the
 * child offsets to return to their starting values.
 */
using UnityEngine;

public class FightTypeSelectMenuPositioner : MonoBehaviour
{
	public UIAppearTweener seekUIAppearTweener;
	public GameObject seekClickButton;
	public UIAppearTweener quickFightUIAppearTweener;
	public GameObject quickFightButton;
	public UIAppearTweener networkFightUIAppearTweener;
	public GameObject networkFightButton;

	/// <summary>
	/// Only element 0 of each array is read. Its x and y become the button's local position, and
	/// the button keeps its current z.
	/// </summary>
	public Vector2[] itemPosition1of3;
	public Vector2[] itemPosition2of3;
	public Vector2[] itemPosition3of3;

	public Vector2[] itemPosition1of2;
	public Vector2[] itemPosition2of2;

	/// <summary>
	/// Assigned to each tweener's positionOffsetOnStart, indexed by the slot the button takes.
	/// </summary>
	public Vector3[] UIAppearTweenerPositionsFor3Items;
	public Vector3[] UIAppearTweenerPositionsFor2Items;

	void OnEnable()
	{
		if (AllPersistentInfo.supportsAR && AllPersistentInfo.supportsNetwork)
		{
			// 3 in row menu positions
			this.seekClickButton.SetActive(true);
			this.networkFightButton.SetActive(true);
			this.seekUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor3Items[0];
			this.seekClickButton.transform.localPosition = new Vector3(this.itemPosition1of3[0].x, this.itemPosition1of3[0].y, this.seekClickButton.transform.localPosition.z);
			this.quickFightUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor3Items[1];
			this.quickFightButton.transform.localPosition = new Vector3(this.itemPosition2of3[0].x, this.itemPosition2of3[0].y, this.quickFightButton.transform.localPosition.z);
			this.networkFightUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor3Items[2];
			this.networkFightButton.transform.localPosition = new Vector3(this.itemPosition3of3[0].x, this.itemPosition3of3[0].y, this.networkFightButton.transform.localPosition.z);
		}
		else if (AllPersistentInfo.supportsAR)
		{
			this.seekClickButton.SetActive(true);
			this.networkFightButton.SetActive(false);
			this.seekUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor2Items[0];
			this.seekClickButton.transform.localPosition = new Vector3(this.itemPosition1of2[0].x, this.itemPosition1of2[0].y, this.seekClickButton.transform.localPosition.z);
			this.quickFightUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor2Items[1];
			this.quickFightButton.transform.localPosition = new Vector3(this.itemPosition2of2[0].x, this.itemPosition2of2[0].y, this.quickFightButton.transform.localPosition.z);
		}
		else if (AllPersistentInfo.supportsNetwork)
		{
			// 2 in row menu positions (standard for Quick Fight & Network Fight)
			this.networkFightButton.SetActive(true);
			this.seekClickButton.SetActive(false);
			// In this layout quick fight takes the first two-item slot that seek uses when AR is
			// supported.
			this.quickFightUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor2Items[0];
			this.quickFightButton.transform.localPosition = new Vector3(this.itemPosition1of2[0].x, this.itemPosition1of2[0].y, this.quickFightButton.transform.localPosition.z);
			this.networkFightUIAppearTweener.positionOffsetOnStart = this.UIAppearTweenerPositionsFor2Items[1];
			this.networkFightButton.transform.localPosition = new Vector3(this.itemPosition2of2[0].x, this.itemPosition2of2[0].y, this.networkFightButton.transform.localPosition.z);

			// Mirror only Quick Fight elements (one button)
			foreach (Transform t in this.quickFightButton.transform)
			{
				Vector3 scale = t.localScale;
				scale.x = -1;
				t.localScale = scale;
				Vector2 pos = t.transform.localPosition;
				pos += new Vector2(3.5f, -0.4f);
				t.transform.localPosition = pos;
			}
			Vector3 sc = this.quickFightButton.transform.localScale;
			sc.x = -1;
			this.quickFightButton.transform.localScale = sc;
		}
		else
		{
			// Other weird situation - only want to be here
		}
	}

	/// <summary>
	/// Only the network-only layout changed anything that needs undoing. The other layouts are
	/// fully reapplied by the next OnEnable.
	/// </summary>
	void OnDisable()
	{
		if (AllPersistentInfo.supportsAR && AllPersistentInfo.supportsNetwork)
		{
			// Do nothing
		}
		else if (AllPersistentInfo.supportsAR)
		{
			// Do nothing
		}
		else if (AllPersistentInfo.supportsNetwork)
		{
			// Mirror only Quick Fight elements (one button) - back to normal
			foreach (Transform t in this.quickFightButton.transform)
			{
				Vector3 scale = t.localScale;
				scale.x = 1;
				t.localScale = scale;
				Vector2 pos = t.transform.localPosition;
				pos -= new Vector2(3.5f, -0.4f);
				t.transform.localPosition = pos;
			}
			Vector3 sc = this.quickFightButton.transform.localScale;
			sc.x = 1;
			this.quickFightButton.transform.localScale = sc;
		}
		else
		{
			// Other weird situation - only want to be here
		}
	}
}
