/*
 * Holds the player's live complex-effect instances, keyed by effect ID. A lookup returns the
 * instance already held for that ID, or builds one from the item database's complex-effect
 * database, initializes it, starts its updates and keeps it, so every item that points at the same
 * ID shares one effect. Save stores each effect's own save data with ES3, and Load rebuilds each
 * effect from its recorded type name and ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    public class PlayerComplexEffects : MonoBehaviour, ISaveable
    {
        private List<ComplexEffect> complexEffects;
        
        public void Awake()
        {
            complexEffects = new List<ComplexEffect>();
        }

        /// <summary>
        /// The as cast gives null if the effect held under this ID does not implement
        /// IComplexEquippable.
        /// </summary>
        public IComplexEquippable GetEquippableEffect(ComplexEquippableReference reference)
        {
            ComplexEffect find = complexEffects.Find(x => x.ID.Equals(reference.ID));
            
            if (find != null)
            {
                //Match found!
                return find as IComplexEquippable;
            }
            
            //no instance of this complex effect exists in list. Create it.
            find = GameServices.assetCaches.databaseStore.itemDatabase.complexEffectDatabase.GetEquippableEffectInstance(reference);
            find.Initialize();
            // Effects begin updating as soon as they are created.
            find.StartUpdate();
            complexEffects.Add(find);
            return find as IComplexEquippable;
        }

        /// <summary>
        /// Called by ConsumableItem.ConsumeItem on every use, so state such as an SCP1079 level
        /// carries over between uses and between items that share the ID.
        /// </summary>
        public IComplexConsumable GetConsumableEffect(ComplexConsumableReference reference)
        {
            ComplexEffect find = complexEffects.Find(x => x.ID.Equals(reference.ID));
            
            if (find != null)
            {
                //Match found!
                return find as IComplexConsumable;
            }
            
            //no instance of this complex effect exists in list. Create it.
            find = GameServices.assetCaches.databaseStore.itemDatabase.complexEffectDatabase.GetConsumableEffectInstance(reference);
            find.Initialize();
            find.StartUpdate();
            complexEffects.Add(find);
            return find as IComplexConsumable;
        }

        /// <summary>
        /// Collects each effect's OnSave result in list order under a fixed ES3 key that Load reads
        /// back.
        /// </summary>
        public void Save(string saveFile)
        {
            var effectsData = new List<ComplexEffectData>();
            for (int i = 0; i < complexEffects.Count; i++)
            {
                effectsData.Add(complexEffects[i].OnSave());
            }
            
            ES3.Save("playerComplexEffects", effectsData, saveFile);
        }

        /// <summary>
        /// Each effect is set up in a fixed order: RelinkPrefabs, Initialize, OnLoad, then
        /// StartUpdate, so saved state is applied before updates begin. The consumable check comes
        /// first, so a type that implements both interfaces is rebuilt as consumable, and the
        /// references are built from the saved id with an empty second argument.
        /// </summary>
        public void Load(string saveFile)
        {
            var effectsData = ES3.Load<List<ComplexEffectData>>("playerComplexEffects", saveFile);
            for (int i = 0; i < effectsData.Count; i++)
            {
                ComplexEffect item = null;
                Type type = Type.GetType(effectsData[i].typeName);

                if (typeof(IComplexConsumable).IsAssignableFrom(type))
                {
                    item = GameServices.assetCaches.databaseStore.itemDatabase.complexEffectDatabase.GetConsumableEffectInstance(new ComplexConsumableReference(effectsData[i].id, ""));
                }
                else if (typeof(IComplexEquippable).IsAssignableFrom(type))
                {
                    item = GameServices.assetCaches.databaseStore.itemDatabase.complexEffectDatabase.GetEquippableEffectInstance(new ComplexEquippableReference(effectsData[i].id, ""));
                }
                else
                {
                    // An entry whose type matches neither interface is logged and skipped, so the
                    // other effects still load.
                    Debug.LogError($"{nameof(PlayerComplexEffects)}: No handler for type '{type.FullName}'");
                    continue;
                }
                item.RelinkPrefabs(item);
                item.Initialize();
                item.OnLoad(effectsData[i]);
                item.StartUpdate();
                complexEffects.Add(item);
            }
        }
    }
}
