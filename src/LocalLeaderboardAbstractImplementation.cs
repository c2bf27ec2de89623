/*
 * Base score source that reports "0" unless GetScore is overridden.
 */
using UnityEngine;

public abstract class LocalLeaderboardAbstractImplementation : MonoBehaviour, ILocalLeaderboardImplementation
{
	public virtual string GetScore()
	{
		return "0";
	}
}
