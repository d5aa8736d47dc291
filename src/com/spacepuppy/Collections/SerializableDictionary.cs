/*
 * Dictionary that Unity can serialize by mirroring its entries into parallel key and value arrays.
 * The live Dictionary is not serialized; OnBeforeSerialize copies its pairs into _keys and
 * _values, and OnAfterDeserialize rebuilds the dictionary from them and then drops the arrays. The
 * inner dictionary is created lazily, so reads act as if empty until a write creates it.
 * DrawableDictionary is an empty base type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.Serialization;
using UnityEngine;

namespace com.spacepuppy.Collections
{
    public abstract class DrawableDictionary
    {

    }


    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
    {

        #region Fields

        /// <summary>
        /// Live storage; null until a write, a Keys or Values read, or a deserialization with both
        /// arrays present.
        /// </summary>
        [NonSerialized]
        private Dictionary<TKey, TValue> _dict;

        /// <summary>
        /// Index i of _keys and _values forms one pair; the arrays hold data only between
        /// OnBeforeSerialize and OnAfterDeserialize.
        /// </summary>
        [SerializeField]
        private TKey[] _keys;
        [SerializeField]
        private TValue[] _values;

        #endregion

        #region IDictionary Interface

        public int Count
        {
            get { return _dict != null ? _dict.Count : 0; }
        }

        public void Add(TKey key, TValue value)
        {
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            // Dictionary.Add throws on a duplicate key, whereas the indexer setter overwrites.
            _dict.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return _dict != null && _dict.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // Creating the dictionary here keeps the returned live collection valid after
                // later writes.
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Keys;
            }
        }

        public bool Remove(TKey key)
        {
            return _dict != null ? _dict.Remove(key) : false;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_dict == null)
            {
                value = default(TValue);
                return false;
            }
            else
            {
                return _dict.TryGetValue(key, out value);
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Values;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // With no inner dictionary the getter throws KeyNotFoundException, as a missing
                // key would.
                if (_dict == null) throw new KeyNotFoundException();
                return _dict[key];
            }
            set
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                _dict[key] = value;
            }
        }

        public void Clear()
        {
            if (_dict != null) _dict.Clear();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            (_dict as ICollection<KeyValuePair<TKey, TValue>>).Add(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dict != null && (_dict as ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (_dict == null) return;
            (_dict as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return _dict != null && (_dict as ICollection<KeyValuePair<TKey, TValue>>).Remove(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the struct enumerator so foreach over this type avoids boxing; with no inner
        /// dictionary it enumerates a new empty one.
        /// </summary>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            if (_dict == null) return new Dictionary<TKey, TValue>().GetEnumerator();
            else return _dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            else return _dict.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            else return _dict.GetEnumerator();
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // If either array is null nothing is rebuilt, and an existing dictionary keeps its
            // entries.
            if (_keys != null && _values != null)
            {
                if (_dict == null)
                    _dict = new Dictionary<TKey, TValue>(_keys.Length);
                else
                    _dict.Clear();

                // Keys beyond the values array get default values, and extra values are ignored;
                // for example, 3 keys and 2 values give the third key default(TValue). A repeated
                // key keeps its last value because the indexer overwrites.
                for (int i = 0; i < _keys.Length; i++)
                {
                    if (i < _values.Length)
                        _dict[_keys[i]] = _values[i];
                    else
                        _dict[_keys[i]] = default(TValue);
                }
            }

            // Clearing the arrays leaves the dictionary as the only copy until the next serialize.
            _keys = null;
            _values = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // An empty or absent dictionary serializes as null arrays, which OnAfterDeserialize
            // skips.
            if (_dict == null || _dict.Count == 0)
            {
                _keys = null;
                _values = null;
                return;
            }


            int c = _dict.Count;

            _keys = new TKey[c];
            _values = new TValue[c];

            int i = 0;
            // Both arrays are filled at the same index in enumeration order, so each key stays
            // paired with its value.
            var e = _dict.GetEnumerator();
            while (e.MoveNext())
            {
                _keys[i] = e.Current.Key;
                _values[i] = e.Current.Value;
                i++;
            }
        }

        #endregion

    }
}
