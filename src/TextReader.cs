/*
 * Shows a title and body in TextMeshPro fields and steps the body's font size by fontSizeStep
 * within minFontSize to maxFontSize. Closing only deactivates the object.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Shows a title and body text, and lets the user change the body's font size.
/// </summary>
public class TextReader : MonoBehaviour {

    public TMP_Text titleText;
    public TMP_Text bodyText;
    public RectTransform textViewer;
    
    public int fontSizeStep = 2;
    public int minFontSize = 10;
    public int maxFontSize = 24;

    void OnEnable(){

        // The size is clamped again on each enable, so a value set outside the range while the
        // object was inactive is pulled back.
        if (bodyText.fontSize > maxFontSize)
            bodyText.fontSize = maxFontSize;
        else if (bodyText.fontSize < minFontSize)
            bodyText.fontSize = minFontSize;
    }

    public void UpdateText(string title, string body){
        titleText.text = title;
        bodyText.text = body;
    }

    public void IncreaseFontSize(){
        // With the defaults, 22 + 2 = 24 is kept, and 24 + 2 = 26 is clamped back to 24.
        bodyText.fontSize += fontSizeStep;
        if (bodyText.fontSize > maxFontSize)
            bodyText.fontSize = maxFontSize;
    }

    public void DecreaseFontSize(){
        // With the defaults, 11 - 2 = 9 is raised to 10.
        bodyText.fontSize -= fontSizeStep;
        if (bodyText.fontSize < minFontSize)
            bodyText.fontSize = minFontSize;
    }

    public void CloseButton(){
        this.gameObject.SetActive(false);
    }
}
