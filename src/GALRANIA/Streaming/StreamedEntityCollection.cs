/*
 * Loads a list of GameObject asset references one after another, instantiates each loaded asset
 * and switches the copies on and off as a group. Loading starts from Awake when _prewarmOnAwake is
 * set, or from EnableCollection when nothing is loaded yet. The MEC coroutine waits on each
 * reference in turn and ends by calling EnableCollection, which activates every instance and sets
 * isReady. DisableCollection deactivates the copies while keeping them. Dispose runs Unload, which
 * releases the references, destroys the instances and clears isLoaded and isReady.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.WorldGen;
using MEC;
using UnityEngine.Rendering;

namespace GALRANIA.Streaming
{
    public class StreamedEntityCollection : MonoBehaviour
    {
        public List<GameObject> loadedInstances { get; private set; }

        public bool isLoading { get; private set; }
        public bool isLoaded { get; private set; }

        public bool isReady { get; private set; }

        #region Serialized Fields
        [SerializeField]
        private List<GameObjectReference> _entityReferences;

        [SerializeField]
        private bool _prewarmOnAwake;

        [SerializeField]
        private bool _destroyWhenPoolDisabled;

        #endregion

        #region Monobehaviour
        private void Awake()
        {

            if(_prewarmOnAwake)
                Load();
        }

        private void OnDestroy()
        {
            loadedInstances = null;
        }
        #endregion

        #region Loading
        void Load()
        {
            // Returns early once a load is running or has finished.
            if (isLoaded || isLoading)
                return;

            loadedInstances = new List<GameObject>();
            Timing.RunCoroutine(_LoadAllEntities());

        }

        IEnumerator<float> _LoadAllEntities()
        {
            isLoading = true;
            loadedInstances = new List<GameObject>();

            for (int i = 0; i < _entityReferences.Count; i++)
            {
                _entityReferences[i].Load(null, null);
                // Polls the reference once per frame, so loads run one at a time in list order.
                while (_entityReferences[i].isLoading)
                {
                    yield return float.NegativeInfinity;
                }
                // A reference that finished with no asset adds no instance, so the instance list
                // can be shorter than the reference list.
                if (_entityReferences[i].loadedAsset != null)
                    loadedInstances.Add(Instantiate(_entityReferences[i].loadedAsset));

            }

            isLoading = false;
            isLoaded = true;
            // Activates the new copies and sets isReady. An EnableCollection call made before
            // loading finished only started the load, so this call completes it.
            EnableCollection();
        }

        void Unload()
        {
            if (!isLoaded)
                return;

            for (int i = 0; i < _entityReferences.Count; i++)
            {
                _entityReferences[i].Unload();

            }
            // The instantiated copies are destroyed and removed from the list.
            for (int i = 0; i < loadedInstances.Count; i++)
            {
                Destroy(loadedInstances[i]);
            }
            loadedInstances.Clear();
            isLoaded = false;
            isReady = false;
        }


        #endregion

        public void DisableCollection()
        {
            // Deactivates the copies only when they are enabled; they stay instantiated for a
            // later EnableCollection.
            if (!isReady)
                return;

            for (int i = 0; i < loadedInstances.Count; i++)
            {
                loadedInstances[i].SetActive(false);
            }

            isReady = false;
        }

        public void EnableCollection()
        {
            if (isReady)
                return;

            // When nothing is loaded, this starts loading and returns, so isReady stays false
            // until the coroutine finishes and calls back in here.
            if (!isLoaded)
            {
                Load();
                return;
            }

            for (int i = 0; i < loadedInstances.Count; i++)
            {
                loadedInstances[i].SetActive(true);
            }

            isReady = true;
        }

        public void Dispose()
        {
            Unload();
        }

    }

}
