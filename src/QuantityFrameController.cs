/*
 * Shows a quantity of 0 to 3 by toggling three objects and reads it back by counting the active
 * ones.
 */
using UnityEngine;

public class QuantityFrameController : MonoBehaviour {
    public GameObject quantity1, quantity2, quantity3;

    public int quantity {
        get {
            return (quantity1.activeSelf ? 1 : 0) +
                   (quantity2.activeSelf ? 1 : 0) +
                   (quantity3.activeSelf ? 1 : 0);                             
        }
        set {
            quantity1.SetActive(value >= 1);
            quantity2.SetActive(value >= 2);
            quantity3.SetActive(value >= 3);
            // Out-of-range values only warn: 5 shows all three and -1 shows none, so reading back
            // gives 3 or 0.
            if (value > 3 || value < 0) {
                Debug.LogWarning(this.ToString() + ": quantity was tried to set to undefined value: " + value, gameObject);
            }
        }
    }
}
