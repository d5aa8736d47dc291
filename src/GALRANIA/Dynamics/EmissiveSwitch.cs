/*
 * Switches emission on or off for one material slot of a renderer by toggling the _EMISSION shader
 * keyword.
 */
using UnityEngine;

namespace GALRANIA.Dynamics
{
    [System.Serializable]
    public class EmissiveSwitch : MonoBehaviour
    {

        [SerializeField] private Renderer _emissiveRenderer;
        [SerializeField] private int _materialIndex;
        public void TurnOn()
        {
            // Renderer.materials gives this renderer its own material instances, so the toggle
            // does not touch other objects sharing the material; _materialIndex must be inside
            // that array.
            _emissiveRenderer.materials[_materialIndex].EnableKeyword("_EMISSION");
        }

        public void TurnOff()
        {
            _emissiveRenderer.materials[_materialIndex].DisableKeyword("_EMISSION");
        }
    }
}
