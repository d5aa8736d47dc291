/*
 * Controls an info window with three mutually exclusive sections: early access, known issues and
 * changelog. On Start the window opens on the early access section only when VersionNumber reports
 * a new version; otherwise it stays hidden until EnableWindow is called. Clicks on the main text
 * are mapped to link IDs that open external pages, and every section switch or okay press plays
 * the click sound.
 */
using GALRANIA.Audio;
using GALRANIA.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

//Displays early access blurb on game start

public class EarlyAccessBlurb : MonoBehaviour
{
    [SerializeField]
    private VersionNumber _versionNumber;
    [SerializeField]
    private GameObject _infoWindow;
    [SerializeField]
    private ClickDetector _mainTextClickDetector;
    [SerializeField]
    private TMP_Text _mainText;
    [SerializeField]
    private GameObject _earlyAccessSection;
    [SerializeField]
    private GameObject _knownIssuesSection;
    [SerializeField]
    private GameObject _changelogSection;
    [SerializeField]
    private SoundEventData _clickSound;

    private void Start()
    {
        if (_versionNumber.isNewVersion)
        {
            // EnableWindow routes through a section button handler, so opening the window here
            // also plays the click sound.
            EnableWindow(false);
        }
        else
        {
            DisableWindow();
        }

        // The click handler is attached whether or not the window was opened.
        _mainTextClickDetector.onClickDetected += OnMainTextClicked;
    }

    private void OnMainTextClicked(PointerEventData eventData)
    {
        // Passing a null camera fits a screen-space overlay canvas; the result is -1 when the
        // pointer is over no link.
        int intersectingLinkIndex = TMP_TextUtilities.FindIntersectingLink(_mainText, Input.mousePosition, null);

        if (intersectingLinkIndex != -1)
        {
            TMP_LinkInfo linkInfo = _mainText.textInfo.linkInfo[intersectingLinkIndex];
            string linkID = linkInfo.GetLinkID();

            // Only these two link IDs do anything; any other ID is ignored.
            switch (linkID)
            {
                case "trello":
                    Application.OpenURL("https://trello.com/b/board-id/game-development");
                    break;
                case "discord":
                    Application.OpenURL("https://www.game-website.example/discord");
                    break;
            }
        }
    }

    public void OnOkayButton()
    {
        DisableWindow();
        PlayClick();
    }


    public void EnableWindow(bool showIssues = false)
    {
        _infoWindow.SetActive(true);

        if (showIssues)
        {
            KnownIssuesButtonClicked();
        }
        else
        {
            EarlyAccessButtonClicked();
        }
    }


    public void DisableWindow()
    {
        _infoWindow.SetActive(false);
    }


    public void EarlyAccessButtonClicked()
    {
        _earlyAccessSection.SetActive(true);
        _knownIssuesSection.SetActive(false);
        _changelogSection.SetActive(false);
        PlayClick();
    }


    public void KnownIssuesButtonClicked()
    {
        _earlyAccessSection.SetActive(false);
        _knownIssuesSection.SetActive(true);
        _changelogSection.SetActive(false);
        PlayClick();
    }

    public void ChangelogButtonClicked()
    {
        _earlyAccessSection.SetActive(false);
        _knownIssuesSection.SetActive(false);
        _changelogSection.SetActive(true);
        PlayClick();
    }

    private void PlayClick()
    {
        _clickSound.Play(null, true);
    }
}
