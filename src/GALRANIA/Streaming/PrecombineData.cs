/*
 * Per-room asset that pairs a precombine reference with the number of extra hierarchy slots
 * PrecombineLoader adds to its root before instantiating the precombine.
 */
using UnityEngine;

namespace GALRANIA.Streaming
{
    [CreateAssetMenu(menuName = "GALRANIA/GameAssets/PrecombineData")]
    public class PrecombineData : ScriptableObject
    {
        [SerializeField]
        private PrecombineReference _precombine;

        [SerializeField]
        private int _additionalHierarchyCapacityToAllocate;

        public PrecombineReference precombineReference => _precombine;

        public int additionalHierarchyCapacityToAllocate => _additionalHierarchyCapacityToAllocate;
    }
}
