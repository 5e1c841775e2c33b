/*
 * On Awake, sets the CanvasScaler's reference width from the screen's height-to-width ratio and
 * keeps its reference height. For example, 1920x1080 gives 1.78 and a width of 15.8, and 1024x768
 * gives 1.33 and 21.2; without a CanvasScaler it only logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIResolutionAdjustment : MonoBehaviour {

    float FirstResolution = 15.8f;
    float SecondResolution = 18.8f;
    float ThirdResolution = 21.2f;

    void Awake() {
        
        CanvasScaler cs = GetComponent<CanvasScaler>();
        float height = Screen.height;
        float width = Screen.width;
        float ratio = height / width;
        if (cs != null) {
            if (ratio >= 1.7f) {
                cs.referenceResolution = new Vector2(FirstResolution, cs.referenceResolution.y);
            } else if (ratio >= 1.5f) {
                cs.referenceResolution = new Vector2(SecondResolution, cs.referenceResolution.y);
            } else {
                cs.referenceResolution = new Vector2(ThirdResolution, cs.referenceResolution.y);
            }
        } else {
            Debug.LogError("Canvas Scaler was missing at gameobject with name: " + gameObject.name);
        }
    }

}
