/*
 * Binds one language entry. Init stores the language code and a callback, and sets the label, flag
 * and selection marker. A click shows the marker and passes the code to the callback.
 */
using ixreLia.UI;
using UnityEngine;

public class LanguageButton : MonoBehaviour {

    private string languageCode;
    public GUIButton2D_SecondLayer_Text button;
    private System.Action<string> onAction;

    public void Init(bool selected, string languageCode, string languageName, Sprite flag, System.Action<string> onAction) {
        this.languageCode = languageCode;
        this.onAction = onAction;

        // The second layer serves as the selection marker.
        if(selected) {
            button.secondLayer.gameObject.SetActive(true);
        }else {
            button.secondLayer.gameObject.SetActive(false);
        }

        button.topTextLayer.text = languageName;
        // The flag is set both as upSprite and directly on the renderer.
        button.upSprite = flag;
        button.GetComponent<SpriteRenderer>().sprite = flag;
    }

    public void LanguageClick(ITouchable sender, TouchAndMouse touch) {
        if (button.secondLayer != null) {
            button.secondLayer.gameObject.SetActive(true);
        }
            
        // A null callback makes the click only show the marker.
        if(onAction != null) {
            onAction(languageCode);
        }
    }
}
