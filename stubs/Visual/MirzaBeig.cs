// Stand-in for MirzaBeig's particle system group (MirzaBeig.ParticleSystems): play and stop are inert.
using UnityEngine;

namespace MirzaBeig.ParticleSystems
{
    public class ParticleSystems : MonoBehaviour
    {
        public void play()
        {
        }

        public void stop()
        {
        }
    }
}
