using JetBrains.Annotations;
using UnityEngine;

namespace GALRANIA.Streaming
{
    /// <summary>
    /// basic implementation of a streamed object that might be used when having a component exclusive to a "complete" chunk, as opposed to being an object used in a chunk
    /// </summary>
    [UsedImplicitly]
    public class SimpleStreamableObject : MonoBehaviour, IStreamableObject, IStreamableDependent
    {
        /// <summary>
        /// Every hook is an empty virtual, so subclasses override only the callbacks they need.
        /// </summary>
        public virtual void OnFirstLoad(IStreamableParent parent)
        {
            
        }

        public virtual void OnStreamableEnable(IStreamableParent parent)
        {
            
        }

        public virtual void OnStreamableDisable()
        {
            
        }

        public virtual void OnChunkLoaded()
        {
	        
        }
    }
}
