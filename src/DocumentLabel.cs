using UnityEngine;
using TMPro;
using GALRANIA.Items;

public class DocumentLabel : MonoBehaviour
{
    /* 
     * A clickable label in the CodexUI, 
     * links to the documents stored by the playerCodex 
     */

    public TMP_Text title;

    DocumentPickup note;
    CodexUI parent;

    /// <summary>
    /// Must be called before OnButtonClick, which uses parent without a null check.
    /// </summary>
    public void Initialize(CodexUI codex, DocumentPickup pickup)
    {
        parent = codex;
        note = pickup;
        title.text = pickup.noteTitle;
    }

    public void OnButtonClick()
    {
        parent.DocumentClicked(note);
    }
}
