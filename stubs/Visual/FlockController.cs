// Stand-in for the Unluck bird flocking asset's FlockController (global): keeps the flock parameters the game sets; no birds are spawned.
using UnityEngine;

public class FlockController : MonoBehaviour
{
    public int _childAmount;
    public bool _birdAvoid;
    public float _spawnSphere;
    public float _spawnSphereHeight;
    public float _spawnSphereDepth;
    public float _minSpeed;
    public float _maxSpeed;
    public float _minDamping;
    public float _maxDamping;
    public float _minAnimationSpeed;
    public float _maxAnimationSpeed;
    public float _soarFrequency;
    public float _soarMaxTime;
}
