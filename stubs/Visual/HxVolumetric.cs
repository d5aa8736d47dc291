// Stand-in for HxVolumetric lighting (global HxVolumetricLight, HxVolumetricCamera, HxVolumetricImageEffect): components that keep their density and enabled state; nothing is drawn.
using UnityEngine;

public class HxVolumetricLight : MonoBehaviour
{
    public float Density;
}

public class HxVolumetricCamera : MonoBehaviour
{
}

public class HxVolumetricImageEffect : MonoBehaviour
{
}
