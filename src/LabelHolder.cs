/*
 * Holds inspector data for a containment label: a number, class, level and up to three hazards,
 * each with a symbol and text. It also references the text and sprite renderers for those values,
 * but no code here reads or writes any of them.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.Rendering;

public class LabelHolder : MonoBehaviour
{
    [SerializeField] private string SCPNumber;
    [SerializeField] private string objectClass;
    [SerializeField] private string objectLevel;
    [SerializeField] private string hazard;

    [Serializable]
    struct Hazard
    {
        public Sprite symbol;
        public string text;
    }
    [SerializeField] Hazard hazard1, hazard2, hazard3;

    [SerializeField] private TextMeshPro scpText;
    [SerializeField] private TextMeshPro objectClassText, objectLevelText, hazardText;
    [SerializeField] private TextMeshPro hazard1Text, hazard2Text, hazard3Text;

    /// <summary>
    /// The inspector limits this value to the range 1 through 3.
    /// </summary>
    [SerializeField, Range(1, 3)] private int numHazards = 1;
    [SerializeField] private SpriteRenderer hazard1Renderer;
    [SerializeField] private SpriteRenderer hazard2Renderer, hazard3Renderer;
    [SerializeField] private Sprite noHazardSprite;
}
