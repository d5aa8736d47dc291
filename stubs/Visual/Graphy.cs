// Stand-in for Graphy's performance readout (Tayx.Graphy): GraphyManager keeps its module states and reports itself initialized once started; nothing is measured or drawn.
using UnityEngine;

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
        public enum ModuleState
        {
            FULL,
            BASIC,
            OFF
        }

        public bool initialized { get; private set; }

        public ModuleState FpsModuleState { get; set; }

        public ModuleState RamModuleState { get; set; }

        public ModuleState AdvancedModuleState { get; set; }

        private void Start()
        {
            initialized = true;
        }

        public void Enable()
        {
        }

        public void Disable()
        {
        }
    }
}
