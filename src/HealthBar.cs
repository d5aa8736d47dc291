/*
 * Keeps the player health widget in step with the player's stats through Messenger events.
 * Initialization reads Engine.player either on enable, when a game is already running, or once
 * GameLoadComplete fires; health changes flash a color on flashOnDamage and rewrite the text, and
 * max-health changes also resize the bar. GetPercentage hands the base StatBar the maximum in x
 * and the current health in y.
 */
using GALRANIA;
using GALRANIA.Messages;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//Monitors all elements of the status bar and updates with the latest values

public class HealthBar : StatBar
{
    // References to unity components
    public TMP_Text healthText;
    public Image flashOnDamage;

    private Color originalSliderColor;
    private Tween flashTween;
    private Tween healTween;
    public RectTransform healthBarRectTransform;

    protected override void Awake()
    {
        base.Awake();

        if (!Engine.GameInProgress)
        {
            Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        Messenger.AddListener<HealthChangeEvent>(GameEvents.PlayerHealthChanged, OnHealthChanged);
        Messenger.AddListener<float>(GameEvents.PlayerMaxHealthChanged, OnMaxHealthChanged);
        // Captured before any tween runs, so every flash fades back to the color set in the scene.
        originalSliderColor = flashOnDamage.color;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (Engine.GameInProgress)
            Initialize();
    }

    //sync the widgets with the stat object
    private void Initialize()
    {
        SetText((int)Engine.player.health, (int)Engine.player.maxHealth);
        SetBarSize();
    }

    private void OnGameLoadComplete()
    {
        Initialize();
    }

    //sync the stat with the widget "On stat changes"
    private void OnHealthChanged(HealthChangeEvent healthChange)
    {
        // Both tweens are killed before a new one starts so red and green flashes do not overlap;
        // a change of exactly zero takes the healing branch.
        if (healthChange.changeInHealth < 0)
        {
            //Damage
            flashTween.Kill();
            healTween.Kill();
            flashTween = flashOnDamage.DOColor(Color.red, 0.25f).OnComplete(() =>
           {
               // The fade-back tween is stored in the same field, so a later hit also cancels a
               // fade that is still returning to the original color.
               flashTween = flashOnDamage.DOColor(originalSliderColor, 1);
           });
        }
        else
        {
            //Healing
            healTween.Kill();
            flashTween.Kill();
            healTween = flashOnDamage.DOColor(Color.green, 0.25f).OnComplete(() =>
            {
                healTween = flashOnDamage.DOColor(originalSliderColor, 1);
            });
        }

        SetText((int)healthChange.health, (int)healthChange.maxHealth);
    }


    //"sync the stat with the widget"
    private void OnMaxHealthChanged(float playerMaxHealth)
    {
        SetBarSize();
        SetText((int)Engine.player.health, (int)playerMaxHealth);
    }


    //all of the sync stat with widget methods
    private void SetText(int health, int maxHealth)
    {
        // Values arrive already truncated to int, e.g. 74.9 of 100 shows as 74/100, with the
        // current value bold and opaque and the slash and maximum dimmed.
        healthText.text = string.Format("<b><alpha=#FF>{0}</b><alpha=#99>/{1}", health, maxHealth);
    }

    private void SetBarSize()
    {
        float barWidth = 32f;
        float hpMultiplier = 3.52f;
        // Width grows linearly with max health on top of a fixed 32 units: 100 max health gives 32
        // + 100 × 3.52 = 384.
        healthBarRectTransform.sizeDelta = new Vector2(barWidth + (Engine.player.maxHealth * hpMultiplier), healthBarRectTransform.sizeDelta.y);
    }

    //"sync with the state"
    protected override Vector2 GetPercentage()
    {
        return new Vector2(Engine.player.maxHealth, Engine.player.health);
    }
}
