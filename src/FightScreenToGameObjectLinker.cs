/*
 * Keeps one static handle to a scene component that exposes the fight's three screen objects;
 * Awake registers it, warning if one is already set, and OnDestroy clears it.
 */
using UnityEngine;

public class FightScreenToGameObjectLinker : MonoBehaviour 
{
    public GameObject screenUserActionSelect;
    public GameObject screenGeneralUI;
    public GameObject fight3D;

    public static FightScreenToGameObjectLinker instance;


    public FightScreenToGameObjectLinker()
    {
    }


    public void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("FightScreenToGameObjectLinker.instance != null !!!!!!!!!!!");
        }

        instance = this;
    }

	public void Start () 
    {
	}


    public void OnDestroy()
    {
        instance = null;
    }
}
