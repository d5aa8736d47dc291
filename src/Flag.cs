/*
 * Restores cloth wind on a flag when it streams in. The starting accelerations are kept in
 * serialized fields. When the parent is turned 90 or 270 degrees, their x and z components are
 * swapped before being applied. Each enable then hides the cloth renderer for one frame.
 */
using System.Collections;
using System.Collections.Generic;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

public class Flag : SimpleStreamableObject
{
    [SerializeField] private Cloth _cloth;
    [SerializeField] private Renderer _clothRenderer;
    [SerializeField] private Vector3 _initialExternalAcceleration;
    [SerializeField] private Vector3 _initialRandomAcceleration;

    /// <summary>
    /// Copies the cloth's current accelerations into the serialized starting values; nothing shown
    /// here calls it.
    /// </summary>
    private void SetFieldsFromRenderer()
    {
        _initialExternalAcceleration = _cloth.externalAcceleration;
        _initialRandomAcceleration = _cloth.randomAcceleration;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Example: with a starting external acceleration of (2, 0, 5) and a parent at 90 degrees,
        // the cloth gets (5, 0, 2). At 0 or 180 degrees the cloth keeps whatever values it already
        // has.
        if (parent.parentAngle == RotateAngle.deg90 || parent.parentAngle == RotateAngle.deg270)
        {
            _cloth.externalAcceleration = new Vector3(_initialExternalAcceleration.z, _initialExternalAcceleration.y, _initialExternalAcceleration.x);
            _cloth.randomAcceleration = new Vector3(_initialRandomAcceleration.z, _initialRandomAcceleration.y, _initialRandomAcceleration.x);
        }

        Timing.RunCoroutine(_FixFlagRendering());
    }

    private IEnumerator<float> _FixFlagRendering()
    {
        _clothRenderer.enabled = false;
        yield return Timing.WaitForOneFrame;
        _clothRenderer.enabled = true;
    }
}
