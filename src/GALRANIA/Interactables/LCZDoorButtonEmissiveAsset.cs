/*
 * Holds the six emissive presets a door button can show (open, closed, disabled, opening, closing
 * and locked). It is a read-only asset created from the Assets menu through CreateAssetMenu.
 */
using GALRANIA.Interactables.Components;
using UnityEngine;

namespace GALRANIA.Interactables
{
    [CreateAssetMenu]
    public class LCZDoorButtonEmissiveAsset : ScriptableObject
    {
        [SerializeField]
        private MappedEmissive _openEmissive;
        public MappedEmissive openEmissive => _openEmissive;


        [SerializeField]
        private MappedEmissive _closedEmissive;
        public MappedEmissive closedEmissive => _closedEmissive;


        [SerializeField]
        private MappedEmissive _disabledEmissive;
        public MappedEmissive disabledEmissive => _disabledEmissive;


        [SerializeField]
        private MappedEmissive _openingEmissive;
        public MappedEmissive openingEmissive => _openingEmissive;


        [SerializeField]
        private MappedEmissive _closingEmissive;
        public MappedEmissive closingEmissive => _closingEmissive;


        [SerializeField]
        private MappedEmissive _lockedEmissive;
        public MappedEmissive lockedEmissive => _lockedEmissive;
    }
}
