/*
 * Fills the credits screen: twelve text labels each receive the full contents of a paired text
 * asset, covering lead developers, developers, contributors, translators, testers, the va list,
 * five patron tiers and special thanks. The copy runs in OnEnable, so it repeats each time the
 * credits object is activated.
 */
using TMPro;
using UnityEngine;

public class CreditsText : MonoBehaviour
{
    /// <summary>
    /// Label fields; each is paired by name with one of the TextAsset fields below, and
    /// PopulateCredits matches them one to one.
    /// </summary>
    [SerializeField]
    private TMP_Text _leadDevText;
    [SerializeField]
    private TMP_Text _devText;
    [SerializeField]
    private TMP_Text _contributorText;
    [SerializeField]
    private TMP_Text _translatorText;
    [SerializeField]
    private TMP_Text _testerText;
    [SerializeField]
    private TMP_Text _vaText;
    [SerializeField]
    private TMP_Text _patron5Text;
    [SerializeField]
    private TMP_Text _patron15Text;
    [SerializeField]
    private TMP_Text _patron25Text;
    [SerializeField]
    private TMP_Text _patron35Text;
    [SerializeField]
    private TMP_Text _patron50Text;
    [SerializeField]
    private TMP_Text _specialThanksText;
    /// <summary>
    /// Source assets; their text is copied verbatim, so line breaks and any tags inside an asset
    /// reach its label unchanged.
    /// </summary>
    [SerializeField]
    private TextAsset _leadDevsAsset;
    [SerializeField]
    private TextAsset _devsAsset;
    [SerializeField]
    private TextAsset _contributorsAsset;
    [SerializeField]
    private TextAsset _translatorsAsset;
    [SerializeField]
    private TextAsset _testersAsset;
    [SerializeField]
    private TextAsset _vaAsset;
    [SerializeField]
    private TextAsset _patron5Asset;
    [SerializeField]
    private TextAsset _patron15Asset;
    [SerializeField]
    private TextAsset _patron25Asset;
    [SerializeField]
    private TextAsset _patron35Asset;
    [SerializeField]
    private TextAsset _patron50Asset;
    [SerializeField]
    private TextAsset _specialThanksAsset;

    private void OnEnable()
    {
        PopulateCredits();
    }

    /// <summary>
    /// Assignments run in a fixed order with no null checks, so an unassigned label or asset throws
    /// at its line and leaves every later label unfilled.
    /// </summary>
    private void PopulateCredits()
    {
        _leadDevText.text = _leadDevsAsset.text;
        _devText.text = _devsAsset.text;
        _contributorText.text = _contributorsAsset.text;
        _translatorText.text = _translatorsAsset.text;
        _testerText.text = _testersAsset.text;
        _vaText.text = _vaAsset.text;
        _patron5Text.text = _patron5Asset.text;
        _patron15Text.text = _patron15Asset.text;
        _patron25Text.text = _patron25Asset.text;
        _patron35Text.text = _patron35Asset.text;
        _patron50Text.text = _patron50Asset.text;
        _specialThanksText.text = _specialThanksAsset.text;
    }
}
