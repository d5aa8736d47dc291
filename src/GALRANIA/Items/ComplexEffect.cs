/*
 * Abstract ScriptableObject base for item effects: subclasses supply OnSave and OnLoad, may
 * override Initialize, OnUpdate, StopAndCleanup and RelinkPrefabs, and build save records through
 * GetSaveData. StartUpdate launches an MEC loop that calls OnUpdate once per frame until
 * StopAndCleanup kills it.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    [System.Serializable]
    public abstract class ComplexEffect : ScriptableObject
    {
        [SerializeField]
        protected SerializedID complexEffectID = new SerializedID();

        [SerializeField]
        protected string _complexEffectName;
        public string complexEffectName { get { return _complexEffectName; } }

        public string ID { get { return complexEffectID.id; } }

        private CoroutineHandle updateRoutine;

        // Contract (no constructor!)

        public abstract ComplexEffectData OnSave();
        public abstract void OnLoad(ComplexEffectData data);

        // ScriptableInstance creation

        public virtual void Initialize()
        {

        }

        // Custom methods

        public void StartUpdate()
        {
            updateRoutine = Timing.RunCoroutine(_Update());
        }

        IEnumerator<float> _Update()
        {
            while(true)
            {
                // In MEC, yielding negative infinity waits a single frame, so OnUpdate first runs
                // one frame after StartUpdate rather than immediately.
                yield return float.NegativeInfinity;
                OnUpdate();
            }
        }

        protected virtual void OnUpdate()
        {

        }

        public virtual void StopAndCleanup()
        {
            Timing.KillCoroutines(updateRoutine);
        }

        public virtual void RelinkPrefabs(ComplexEffect freshEffect)
        {

        }

        protected virtual ComplexEffectData GetSaveData()
        {
            // typeName holds the full runtime type, such as GALRANIA.Items.CandyEffect for a candy
            // effect.
            return new ComplexEffectData()
            {
                id = ID,
                typeName = this.GetType().FullName
            };
        }

    }
}
