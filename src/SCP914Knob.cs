/*
 * Turns a dial by horizontal dragging and drives a set of linked parts with it: each drag step
 * rotates the knob, and the ring, sun, carrier and planets by the same amount scaled by their
 * ratios. After each step the knob's z rotation is read back; any overshoot past minAngle or
 * maxAngle is undone on every part. RotateTo instead tweens all parts to absolute angles, each
 * part's target being the knob angle times its ratio.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class SCP914Knob : DraggableObject
{
    [SerializeField] private Transform _knob;
    [SerializeField] private Transform _sun;
    [SerializeField] private Transform _carrier;
    [SerializeField] private Transform _ring;
    [SerializeField] private Transform[] _planets;

    [SerializeField] private int minAngle = -90;
    [SerializeField] private int maxAngle = 90;
    [SerializeField] private float rotateSpeed = 0.5f;

    /// <summary>
    /// Each ratio multiplies the knob's rotation for that part; with the defaults, a 10 degree knob
    /// turn gives sun 50, carrier 10, ring -10 and each planet 20.
    /// </summary>
    [SerializeField] private float _sunAngleRatio = 5;
    [SerializeField] private float _carrierAngleRatio = 1;
    [SerializeField] private float _ringAngleRatio = -1;
    [SerializeField] private float _planetAngleRatio = 2;

    public float currentAngle { get; private set; }
    private float currentDelta;

    private Sequence snapSequence;

    protected override void Init()
    {
        base.Init();
        currentAngle = 0;
        currentDelta = 0;
    }

    public override void OnDragBegin()
    {
        base.OnDragBegin();
    }

    public override void OnDragEnd()
    {
        base.OnDragEnd();
        currentDelta = 0;
    }

    public override void WhileDragging(Vector2 delta)
    {
        // Ignores drags that push further past a bound the knob already sits on; dragging back the
        // other way still works.
        if (currentAngle <= minAngle && delta.x < 0)
        {
            return;
        }

        if (currentAngle >= maxAngle && delta.x > 0)
        {
            return;
        }

        // Only horizontal movement counts; with rotateSpeed 0.5, a 20 unit drag turns the knob 10
        // degrees.
        float deltaAngle = delta.x * rotateSpeed;

        if (deltaAngle > 0f)
        {
            deltaAngle = currentAngle > maxAngle ? 0 : deltaAngle;
        }
        else if (deltaAngle < 0)
        {
            deltaAngle = currentAngle < minAngle ? 0 : deltaAngle;
        }
        else
        {
            deltaAngle = 0;
        }

        RotateAllObjects(deltaAngle);

        currentAngle = _knob.rotation.eulerAngles.z;
        // eulerAngles reports 0 to 360, so values above 180 are mapped to negatives for comparison
        // with the signed bounds; 350 becomes -10.
        currentAngle = currentAngle > 180 ? currentAngle - 360 : currentAngle;

        // An overshoot is undone on every part with the same ratios: at -93 with minAngle -90 the
        // difference is 3, so everything turns +3; at 95 with maxAngle 90, everything turns -5.
        if (currentAngle < minAngle)
        {
            float difference = Mathf.Abs(minAngle - currentAngle);
            RotateBackToBounds(difference);
            return;
        }
        else if (currentAngle > maxAngle)
        {
            float difference = Mathf.Abs(maxAngle - currentAngle);
            RotateBackToBounds(-difference);
            return;
        }
    }

    private void RotateAllObjects(float rotateAngle)
    {
        _knob.Rotate(Vector3.forward, rotateAngle);
        _ring.Rotate(Vector3.forward, rotateAngle * _ringAngleRatio);
        _sun.Rotate(Vector3.forward, rotateAngle * _sunAngleRatio);
        _carrier.Rotate(Vector3.forward, rotateAngle * _carrierAngleRatio);

        for (int i = 0; i < _planets.Length; i++)
        {
            _planets[i].Rotate(Vector3.forward, rotateAngle * _planetAngleRatio);
        }
    }

    private void RotateBackToBounds(float angle)
    {
        RotateObjectByAngle(_knob, angle);
        RotateObjectByAngle(_ring, angle * _ringAngleRatio);
        RotateObjectByAngle(_sun, angle * _sunAngleRatio);
        RotateObjectByAngle(_carrier, angle * _carrierAngleRatio);

        for (int i = 0; i < _planets.Length; i++)
        {
            RotateObjectByAngle(_planets[i], angle * _planetAngleRatio);
        }
    }

    private void RotateObjectByAngle(Transform t, float angle)
    {
        // Adds angle to the z of the transform's world-space Euler angles and leaves x and y as
        // they are.
        Quaternion rotation = t.rotation;
        Vector3 euler = rotation.eulerAngles;
        euler.z += angle;
        rotation.eulerAngles = euler;
        t.rotation = rotation;
    }

    private void RotateObjectToAngle(Transform t, float angle)
    {
        Quaternion rotation = t.rotation;
        Vector3 euler = rotation.eulerAngles;
        euler.z = angle;
        rotation.eulerAngles = euler;
        t.rotation = rotation;
    }

    private Vector3 GetAngle(Quaternion rotation, float angle)
    {
        // Builds a DORotate target that keeps the rotation's current x and y and sets z to the
        // given absolute angle.
        Vector3 euler = rotation.eulerAngles;
        euler.z = angle;
        return euler;
    }

    /// <summary>
    /// Tweens the knob, ring, sun, carrier and planets to absolute angles over half a second.
    /// </summary>
    public void RotateTo(float angle)
    {
        if (angle < minAngle || angle > maxAngle)
        {
            Debug.LogError("Error, cannot rotate to " + angle);
            return;
        }

        // currentAngle is set from the knob's angle before the tween starts, not from the target.
        currentAngle = _knob.rotation.eulerAngles.z;
        currentAngle = currentAngle > 180 ? currentAngle - 360 : currentAngle;

        Sequence s = DOTween.Sequence();
        // Every tween is inserted at time 0, so all parts turn together; with angle 30 the targets
        // are knob 30, ring -30, sun 150, carrier 30 and each planet 60.
        s.Insert(0, _knob.DORotate(GetAngle(_knob.rotation, angle), 0.5f));
        s.Insert(0, _ring.DORotate(GetAngle(_ring.rotation, angle * _ringAngleRatio), 0.5f));
        s.Insert(0, _sun.DORotate(GetAngle(_sun.rotation, (angle * _sunAngleRatio)), 0.5f));
        s.Insert(0, _carrier.DORotate(GetAngle(_carrier.rotation, angle * _carrierAngleRatio), 0.5f));

        for (int i = 0; i < _planets.Length; i++)
        {
            s.Insert(0, _planets[i].DORotate(GetAngle(_planets[i].rotation, angle * _planetAngleRatio), 0.5f));
        }
    }
}
