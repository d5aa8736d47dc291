using GALRANIA.LookObjects;
using UnityEngine;

/// <summary>
/// Settings for the blur hole filter; centerX, centerY and alphaBlur are documented as 0 to 1.
/// </summary>
public class BlurHoleSettings
{
    /// <summary>
    /// the size of the Blur Hole.the lower, the less visible is the blur
    /// </summary>
    public float size;
    /// <summary>
    /// radius of the hole
    /// </summary>
    public float radius;
    /// <summary>
    /// the spot size of your Blur Hole. Higher value display your blur effect at the outside of the Blur Hole. Higher size, the more blur you can see.
    /// </summary>
    public float spotSize;
    /// <summary>
    /// position of your Blur Hole
    /// The Blur Hole position X. Values are from 0 to 1 for X.
    /// </summary>
    public float centerX;
    /// <summary>
    /// The Blur Hole position Y. Values are from 0 to 1 for Y.
    /// </summary>
    public float centerY;
    /// <summary>
    ///  the intensity of your Blur Hole. Values are from 0 to 1.
    /// </summary>
    public float alphaBlur;
    /// <summary>
    /// the inside intensity of your Blur Hole.
    /// </summary>
    public float alphaBlurInside;
}

/// <summary>
/// Adds a blur effect to the player camera while the player is within the start distance.
/// </summary>
public class BlurScreenOnVisible : MonoBehaviour
{
    /// <summary>
    /// Created on the player camera when in range and destroyed when out of range, so at most one
    /// exists per instance.
    /// </summary>
    CameraFilterPack_Blur_BlurHole blurHole;

    [SerializeField] private BlurHoleSettings _settings;
    [SerializeField] LookObject _lookObject;
    [SerializeField, Tooltip("Distance to start the effect at")] float _startDistance;
    

    private void OnEnable()
    {
    }

    void OnDisable()
    {
        // Removes the filter from the camera so it does not outlive this object.
        if (blurHole != null)
            Destroy(blurHole);
    }

    void Update()
    {
        // Distance is from this object to the player, compared every frame; at exactly the start
        // distance the blur is present.
        if (Vector3.Distance(Engine.player.transform.position, transform.position) > _startDistance)
        {
            if (blurHole != null)
                Destroy(blurHole);
        }
        else
        {
            if(blurHole == null)
                blurHole = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Blur_BlurHole>();
        }
    }
}
