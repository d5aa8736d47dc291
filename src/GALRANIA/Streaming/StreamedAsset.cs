/*
 * Wraps one loaded Object with its GUID and a reference count. Load increments the count and
 * returns the same object; Unload decrements it. StreamedBundle drops the entry once the count
 * reaches zero, and Destroy does nothing.
 */
using UnityEngine;

namespace GALRANIA.Streaming
{
    public class StreamedAsset : IStreamedAsset<Object>
    {
        private Object _asset;

        private string _guid;
        private int _refCount;

        public string name => _asset != null ? _asset.name : "N/A";

        public string guid => _guid;

        public int refCount => _refCount;
        public StreamedAsset(Object asset, string guid)
        {
            _asset = asset;
            _guid = guid;
        }
        
        public Object Load()
        {
            _refCount++;
            return _asset;
        }

        public void Unload()
        {
            _refCount--;
        }

        public void Destroy()
        {
        }

        public override string ToString()
        {
            return "Streamed asset: GUID: [" + guid + "]";
        }
    }
}
