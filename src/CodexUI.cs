/*
 * Displays the player's collected documents as two clickable label lists, one for scp notes and
 * one for general notes. It also shows the selected document's image, with buttons to expand it or
 * read its text. Each time the UI is enabled it reads the player's codex, creates one label per
 * note and routes it by note type, then enables each list's button only if that list has entries.
 * Labels call DocumentClicked, which stores the note as currentNote; the text reader and the
 * expanded image both read from that note, so a document must be shown before either is opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GALRANIA.Items;
using GALRANIA.Messages;

public class CodexUI : MonoBehaviour, IPointerClickHandler
{
    /* 
     * The UI Element which holds the lists of labels 
     * leading to each document in the Player Codex. 
     */

    [Header("Labels and Lists")]
    public GameObject documentLabelPrefab;

    /// <summary>
    /// Each list holds the labels of one note type; its OnAwake, HandleLabels and OnDisable calls
    /// are driven from this component's matching Unity callbacks.
    /// </summary>
    public DocumentLabelList scpDocuments;
    public DocumentLabelList otherDocuments;

    [Header("Codex Buttons")]
    public Button scpDocsButton;
    public Button otherDocsButton;

    [Header("Document Display")]
    public Image currentDocImage;

    public Button textDisplayButton;
    [SerializeField] private Button expandDocumentButton;

    [Header("Document Text Reader")]
    public TextReader documentTextReader;

    private DocumentPickup currentNote;
    private Codex playerCodex;

    [SerializeField] private CodexSwitchImageOnUse scpDocsImage;
    [SerializeField] private CodexSwitchImageOnUse otherDocsImage;

    [SerializeField] private Image expandedDocumentImage;

    void Awake()
    {
        // Nothing is selected at start, so the document image and both document buttons stay
        // hidden until ShowDocument runs.
        currentDocImage.enabled = false;

        scpDocuments.OnAwake();
        otherDocuments.OnAwake();

        textDisplayButton.interactable = false;
        textDisplayButton.gameObject.SetActive(false);

        expandDocumentButton.interactable = false;
        expandDocumentButton.gameObject.SetActive(false);
    }

    void Update()
    {
        scpDocuments.HandleLabels();
        otherDocuments.HandleLabels();
    }

    void OnEnable()
    {
        if (Engine.GameInProgress)
        {
            if (playerCodex == null)
            {
                playerCodex = Engine.player.codex;
            }

            // Labels are built from the codex every time the UI is enabled, and playerCodex is
            // fetched only on the first enable while a game is in progress.
            for (int i = 0; i < playerCodex.Count; i++)
            {
                CreateDocumentLabel(playerCodex.GetNote(i));
            }
        }

        documentTextReader.gameObject.SetActive(false);

        //when the codex is opened, check if there are any docs of each type and disable the button if not.
        //used mainly for quickloading - checking at start was not giving accurate amount
        if (scpDocuments.count == 0)
        {
            scpDocsButton.interactable = false;
        }
        else
        {
            scpDocsButton.interactable = true;
        }

        if (otherDocuments.count == 0)
        {
            otherDocsButton.interactable = false;
        }
        else
        {
            otherDocsButton.interactable = true;
        }
    }

    void OnDisable()
    {
        scpDocuments.OnDisable();
        otherDocuments.OnDisable();
    }

    private void CreateDocumentLabel(DocumentPickup note)
    {
        GameObject newDocLabel = Instantiate(documentLabelPrefab) as GameObject;
        DocumentLabel scriptAccess = newDocLabel.GetComponent<DocumentLabel>();
        scriptAccess.Initialize(this, note);

        // A note of any type other than scp or general only logs an error here.
        switch (note.noteType)
        {
            case NoteType.scp:
                scpDocuments.AddDocument(newDocLabel);
                return;
            case NoteType.general:
                otherDocuments.AddDocument(newDocLabel);
                return;
            default:
                Debug.LogError("Error, no document label can be created for note of type: " + note.noteType);
                return;
        }

    }

    /// <summary>
    /// The shown document is hidden before a list is toggled, and the list's button sprite is
    /// toggled along with it.
    /// </summary>
    public void OnSCPDocsButton()
    {
        HideCurrentDocument();
        scpDocuments.SwitchLabelVisibility();
        scpDocsImage.ToggleSpriteImage();
    }

    public void OnOtherDocsButton()
    {
        HideCurrentDocument();
        otherDocuments.SwitchLabelVisibility();
        otherDocsImage.ToggleSpriteImage();
    }

    public void DocumentClicked(DocumentPickup document)
    {
        ShowDocument(document);

        // If the reader is already open, its title and text are switched to the newly clicked
        // document rather than keeping the old one.
        if (documentTextReader.isActiveAndEnabled)
        {
            ShowDocumentTextReader();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Check for 'clicked while expanded' first.
        // This way we don't deselect an open document by clicking the background.
        if (expandedDocumentImage.isActiveAndEnabled)
        {
            expandedDocumentImage.gameObject.SetActive(false);

            // Don't hide the current document, just the expanded version.
            // We already did that, so if we're still here we're done.
            return;
        }

        HideCurrentDocument();
        documentTextReader.CloseButton();
    }

    private void ShowDocument(DocumentPickup note)
    {
        currentNote = note;
        currentDocImage.sprite = note.noteImage;
        expandedDocumentImage.sprite = note.noteImage; // always keep expanded document up to date.

        currentDocImage.preserveAspect = true;
        currentDocImage.enabled = true;

        textDisplayButton.gameObject.SetActive(true);
        expandDocumentButton.gameObject.SetActive(true);

        textDisplayButton.interactable = true;
        expandDocumentButton.interactable = true;
    }

    private void HideCurrentDocument()
    {
        currentDocImage.enabled = false;

        textDisplayButton.interactable = false;
        textDisplayButton.gameObject.SetActive(false);

        expandDocumentButton.gameObject.SetActive(false);
        expandDocumentButton.interactable = false;
    }

    public void ShowDocumentTextReader()
    {
        documentTextReader.gameObject.SetActive(true);

        string noteText = currentNote.noteText;
        // Blank text, such as a note whose text is only spaces, is replaced with a placeholder so
        // the reader does not show an empty body.
        if (noteText.Trim().Length == 0)
        {
            noteText = "No text found.";
        }
        documentTextReader.UpdateText(currentNote.noteTitle, noteText);
    }

    public void ShowExpandedDocument()
    {
        expandedDocumentImage.gameObject.SetActive(true);
    }
}
