using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Audio
{
    /// <summary>
    /// The footstep table shared by the surfaces and the player's foley: one sound per surface
    /// material name, looked up by exact name.
    /// </summary>
    [CreateAssetMenu(menuName = "CB/GameAssets/Mapped Audio")]
    public class MappedAudio : ScriptableObject
    {
        public List<FootstepMaterialMap> audioMaterialMaps = new List<FootstepMaterialMap>();
    }
}
