/*
 * Drives a light, and optionally an emissive material slot, through DOTween fades. ChangeColor
 * tweens the light's color, intensity and range, plus the emission color when hasEmissive is set.
 * SetDefaultColor returns to the captured intensity and the serialized default color. TurnOff
 * fades intensity and emission to black, then deactivates the light object and the volumetric
 * light. TurnOn kills those fades, re-enables everything at zero and tweens back to the defaults.
 * isOn guards both methods, so a repeated call does nothing.
 */
using GALRANIA.Streaming;
using DG.Tweening;
using UnityEngine;

public class DimmableLight : SimpleStreamableObject
{
    public bool hasEmissive = false;

    [SerializeField]
    private int _materialIndex;
    [SerializeField]
    private MeshRenderer _lightRenderer;
    /// <summary>
    /// Taken from Renderer.materials, which gives this renderer its own material instances, so
    /// emission tweens do not change the shared asset.
    /// </summary>
    private Material emissiveMaterial;

    [SerializeField]
    private Light mainLight;
    [SerializeField]
    private HxVolumetricLight _hxLight;

    /// <summary>
    /// Captured in OnStreamableEnable only while isOn is true. It stays zero if the light was never
    /// enabled while on.
    /// </summary>
    private float defaultLightIntensity;
    [SerializeField]
    private Color defaultEmissiveColor;

    private bool isOn = true;

    public void ChangeColor(Color targetColor, float time = 0)
    {
        // Passes the current intensity and range, so only the color tweens toward a new value.
        ChangeColor(targetColor, mainLight.intensity, mainLight.range, time);
    }

    public void ChangeColor(Color targetColor, float intensity, float range, float time = 0)
    {
        Debug.Log("time is : " + time);
        mainLight.DOColor(targetColor, time);
        mainLight.DOIntensity(intensity, time);
        DOTween.To(() => mainLight.range, x => mainLight.range = x, range, time);
        if (hasEmissive)
        {
            DOTween.To(() => emissiveMaterial.GetColor("_EmissionColor"), x => emissiveMaterial.SetColor("_EmissionColor", x), targetColor, time);
        }
    }

    public void SetDefaultColor(float time = 0)
    {
        // defaultEmissiveColor is also used as the light color, and the current range is kept.
        ChangeColor(defaultEmissiveColor, defaultLightIntensity, mainLight.range, time);
    }

    public void TurnOff(float time = 0)
    {
        if (isOn)
        {
            // Deactivation waits for OnComplete, so the light fades fully before it is switched
            // off.
            mainLight.DOIntensity(0, time).OnComplete(() =>
            {
                mainLight.gameObject.SetActive(false);
                if (_hxLight != null)
                {
                    _hxLight.enabled = false;
                }
            });
            if (hasEmissive)
            {
                // Only the RGB channels are zeroed and the default alpha is kept, so the emission
                // fades to black.
                Color targetColor = defaultEmissiveColor;
                targetColor.r = 0;
                targetColor.b = 0;
                targetColor.g = 0;
                // SetTarget tags this tween with the material, which lets TurnOn stop it through
                // DOTween.Kill(emissiveMaterial).
                DOTween.To(() => emissiveMaterial.GetColor("_EmissionColor"), x => emissiveMaterial.SetColor("_EmissionColor", x), targetColor, time).SetTarget(emissiveMaterial).OnComplete(() =>
                {
                    emissiveMaterial.DisableKeyword("_EMISSION");
                });
            }
            isOn = false;
        }
    }

    public void TurnOn(float time = 0)
    {
        if (!isOn)
        {
            // Stops any fade-out still running from TurnOff so it cannot finish after this.
            mainLight.DOKill();
            if (emissiveMaterial != null)
            {
                DOTween.Kill(emissiveMaterial);
            }

            mainLight.gameObject.SetActive(true);
            mainLight.enabled = true;
            if (_hxLight != null)
            {
                _hxLight.enabled = true;
            }

            // Intensity starts at zero here and emission starts black below, so SetDefaultColor
            // fades up from dark, mirroring TurnOff.
            mainLight.intensity = 0;
            if (hasEmissive)
            {
                emissiveMaterial.EnableKeyword("_EMISSION");
                Color targetColor = defaultEmissiveColor;
                targetColor.r = 0;
                targetColor.b = 0;
                targetColor.g = 0;
                emissiveMaterial.SetColor("_EmissionColor", targetColor);
            }

            SetDefaultColor(time);
            isOn = true;
        }
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Fetched only once; later enables reuse the cached instance.
        if (hasEmissive && emissiveMaterial == null)
        {
            emissiveMaterial = _lightRenderer.materials[_materialIndex];
        }

        if (isOn)
        {
            defaultLightIntensity = mainLight.intensity;
        }
    }
}
