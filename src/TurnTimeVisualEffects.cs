/*
 * Fills a timer shader from the local player's elapsed turn time, and hides itself for any other
 * kind of player.
 */
using UnityEngine;

public class TurnTimeVisualEffects : MonoBehaviour 
{

    public GameObject timerVisual;

    private Material material;

    private PlayerLocal player;

    public TurnTimeVisualEffects()
    {
    }

    public void Initialize(IPlayer player)
    {
        if (player is PlayerLocal)
        {
            this.player = (PlayerLocal)player;

            material = timerVisual.GetComponent<MeshRenderer>().materials[0];
        }
        else
        {
            this.player = null;
        
            gameObject.SetActive(false);
        }
    }

	void Update () 
    {
        SetTimeVisual();
	}

    private void SetTimeVisual()
    {
        if (timerVisual.gameObject.activeInHierarchy)
        {
            if (material != null)
            {
                // Fraction of the turn used, e.g. 2.5 s of 5 gives 0.5; it is not clamped, so it
                // passes 1 once time runs out.
                float value = (Time.time - player.turnStartTime) / player.oneTurnTime;
                material.SetFloat("_CutoutVal", value);
            }
        }
    }
}
