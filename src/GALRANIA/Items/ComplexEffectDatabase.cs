/*
 * Holds the list of effect assets and hands out fresh copies: both Get methods look up the asset
 * whose ID matches the reference and clone it with Object.Instantiate, so per-use state stays off
 * the shared asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    [System.Serializable]
    public class ComplexEffectDatabase
    {
        [SerializeField]
        List<ComplexEffect> _complexEffects;
        public List<ComplexEffect> complexEffects { get {return _complexEffects; } }

        public ComplexEffect GetEquippableEffectInstance(ComplexEquippableReference reference)
        {
            Debug.Log("getting effect for " + reference.name);
            return Object.Instantiate(FindComplexEffect(reference.ID));
        }

        public ComplexEffect GetConsumableEffectInstance(ComplexConsumableReference reference)
        {
            Debug.Log("getting effect for " + reference.name);
            return Object.Instantiate(FindComplexEffect(reference.ID));
        }

        ComplexEffect FindComplexEffect(string id)
        {
            for(int i = 0; i < _complexEffects.Count; i++)
            {
                if (_complexEffects[i].ID.Equals(id))
                {
                    return _complexEffects[i];
                }
            }

            // With no match this returns null, and Unity's Instantiate throws when given null.
            return null;
        }
    }
}
