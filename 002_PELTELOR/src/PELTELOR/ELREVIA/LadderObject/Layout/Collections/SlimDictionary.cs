/*
 * Implements a mutable dictionary that swaps its storage among three private representations as
 * its size changes: a shared empty singleton, a pair of parallel arrays searched linearly for up
 * to three entries, and a standard Dictionary beyond that. Every public member forwards to the
 * current representation held in _dict. Mutating calls pass _dict by ref, so the representation
 * itself can replace it with the next one. For example, adding a fourth key moves the three array
 * entries into a Dictionary, and removing back down to three moves them into arrays again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Collections
{
    public sealed class SlimDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// These static comparers exist once per closed generic type. KeyComparer drives the linear
        /// search in SmallDictionary, and ValueComparer drives the value check when a key/value
        /// pair is removed.
        /// </summary>
        private static readonly EqualityComparer<TKey> KeyComparer = EqualityComparer<TKey>.Default;
        private static readonly EqualityComparer<TValue> ValueComparer = EqualityComparer<TValue>.Default;

        /// <summary>
        /// Holds the current storage state. It starts as the shared empty instance and is replaced
        /// by the state objects themselves through ref arguments.
        /// </summary>
        private IChangeableDictionary _dict = EmptyDictionary.Instance;

        public TValue this[TKey key]
        {
            get
            {
                if (_dict.TryGetValue(key, out TValue value))
                {
                    return value;
                }

                // A missing key throws here, while TryGetValue reports the same case by returning
                // false.
                throw new KeyNotFoundException();
            }
            set
            {
                // Put overwrites the value of an existing key, unlike Add, which throws for a key
                // already present.
                _dict.Put(key, value, ref _dict);
            }
        }

        public ICollection<TKey> Keys => _dict.Keys;

        public ICollection<TValue> Values => _dict.Values;

        public int Count => _dict.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            _dict.Add(key, value, ref _dict);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            _dict.Add(item.Key, item.Value, ref _dict);
        }

        public void Clear()
        {
            // Dropping the reference is enough, because the empty instance holds no entries and is
            // shared by every empty dictionary with the same type arguments.
            _dict = EmptyDictionary.Instance;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // Uses LINQ Enumerable.Contains over the current entries, so both the key and the
            // value must match under default KeyValuePair equality.
            return _dict.Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return _dict.ContainsKey(key);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ExceptionUtil.VerifyNotNull(array, nameof(array));

            // Rejects a start index that leaves too little room. With Count 2 and an array of
            // length 5, index 3 fits exactly, while index 4 throws.
            if (arrayIndex < 0 || arrayIndex + _dict.Count > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(array));
            }

            foreach (var pair in _dict)
            {
                array[arrayIndex++] = pair;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            return _dict.Remove(key, ref _dict);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when the key exists and its stored value equals item.Value.
            // Because of short-circuiting, a mismatched value leaves the entry in place and
            // returns false.
            return _dict.TryGetValue(item.Key, out TValue value)
                && ValueComparer.Equals(item.Value, value)
                && _dict.Remove(item.Key, ref _dict);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dict.TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// Contract for the storage states. Put, Add and Remove take the owner's field by ref and
        /// may assign a new state to it; after that, the old state object is no longer used by the
        /// owner.
        /// </summary>
        private interface IChangeableDictionary : IEnumerable<KeyValuePair<TKey, TValue>>
        {
            ICollection<TKey> Keys { get; }

            ICollection<TValue> Values { get; }

            int Count { get; }

            bool TryGetValue(TKey key, out TValue value);

            bool ContainsKey(TKey key);

            void Put(TKey key, TValue value, ref IChangeableDictionary dictionary);

            void Add(TKey key, TValue value, ref IChangeableDictionary dictionary);

            bool Remove(TKey key, ref IChangeableDictionary dictionary);
        }

        /// <summary>
        /// State for zero entries. It never stores anything; instead it hands the first key to a
        /// new one-entry SmallDictionary.
        /// </summary>
        private sealed class EmptyDictionary : IChangeableDictionary
        {
            private EmptyDictionary()
            {
            }

            public static readonly EmptyDictionary Instance = new EmptyDictionary();

            public ICollection<TKey> Keys => Array.Empty<TKey>();

            public ICollection<TValue> Values => Array.Empty<TValue>();

            public int Count => 0;

            public void Add(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                dictionary = new SmallDictionary(key, value);
            }

            public bool ContainsKey(TKey key)
            {
                // Passes the key to ExceptionUtil.VerifyNotNull, as FindIndex does in the array
                // state, even though an empty dictionary has nothing to search.
                ExceptionUtil.VerifyNotNull(key, nameof(key));

                return false;
            }

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
            {
                yield break;
            }

            public void Put(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                dictionary = new SmallDictionary(key, value);
            }

            public bool Remove(TKey key, ref IChangeableDictionary dictionary)
            {
                ExceptionUtil.VerifyNotNull(key, nameof(key));

                return false;
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                ExceptionUtil.VerifyNotNull(key, nameof(key));

                value = default;
                return false;
            }

            [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator()
            {
                yield break;
            }
        }

        private sealed class SmallDictionary : IChangeableDictionary
        {
            /// <summary>
            /// Largest entry count kept in arrays. LargeDictionary.Remove also compares against
            /// this value to decide when to fall back to arrays.
            /// </summary>
            public const int MaxSize = 3;

            /// <summary>
            /// These are parallel arrays: the value for _keys[i] is _values[i]. Both arrays are
            /// resized together at every change, so their lengths always match.
            /// </summary>
            private TKey[] _keys;
            private TValue[] _values;

            public ICollection<TKey> Keys => _keys;

            public ICollection<TValue> Values => _values;

            public int Count => _keys.Length;

            public SmallDictionary(TKey key, TValue value)
            {
                ExceptionUtil.VerifyNotNull(key, nameof(key));

                _keys = new[] { key };
                _values = new[] { value };
            }

            /// <summary>
            /// Builds the arrays from the remaining entries of a LargeDictionary. A Dictionary
            /// enumerates Keys and Values in the same order, so the two arrays stay paired.
            /// </summary>
            public SmallDictionary(Dictionary<TKey, TValue> value)
            {
                _keys = value.Keys.ToArray();
                _values = value.Values.ToArray();
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                int index = FindIndex(key);
                if (index >= 0)
                {
                    value = _values[index];
                    return true;
                }

                value = default;
                return false;
            }

            public bool ContainsKey(TKey key)
            {
                return FindIndex(key) >= 0;
            }

            public void Put(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                int index = FindIndex(key);
                if (index >= 0)
                {
                    // An existing key is updated in place, without reallocating either array.
                    _values[index] = value;
                    return;
                }

                DoAdd(key, value, ref dictionary);
            }

            public void Add(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                if (FindIndex(key) >= 0)
                {
                    throw new ArgumentException("Key already exists.", nameof(key));
                }

                DoAdd(key, value, ref dictionary);
            }

            /// <summary>
            /// Both Put and Add call this only after finding no match, so the key is known to be
            /// new. With three entries, 3 + 1 exceeds MaxSize, so the entries move to a
            /// LargeDictionary and the fourth key is stored there with Put. The new state then
            /// replaces this one through the ref argument.
            /// </summary>
            private void DoAdd(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                if (_keys.Length + 1 > MaxSize)
                {
                    dictionary = new LargeDictionary(_keys, _values);
                    dictionary.Put(key, value, ref dictionary);
                    return;
                }

                // Otherwise both arrays grow by one and the new pair goes into the last slot,
                // which keeps insertion order.
                Array.Resize(ref _keys, _keys.Length + 1);
                Array.Resize(ref _values, _values.Length + 1);
                _keys[_keys.Length - 1] = key;
                _values[_values.Length - 1] = value;
            }

            public bool Remove(TKey key, ref IChangeableDictionary dictionary)
            {
                int index = FindIndex(key);
                if (index < 0)
                {
                    return false;
                }

                // Shifts the later entries down one slot and trims the last. For example, removing
                // index 0 from [a, b, c] copies b and c to slots 0 and 1, then resizes to [b, c].
                if (_keys.Length > 1)
                {
                    Array.Copy(_keys, index + 1, _keys, index, _keys.Length - index - 1);
                    Array.Copy(_values, index + 1, _values, index, _values.Length - index - 1);
                    Array.Resize(ref _keys, _keys.Length - 1);
                    Array.Resize(ref _values, _values.Length - 1);
                    return true;
                }

                // Removing the only entry switches the owner back to the shared empty state,
                // rather than keeping zero-length arrays.
                dictionary = EmptyDictionary.Instance;
                return true;
            }

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
            {
                for (int i = 0; i < _keys.Length; i++)
                {
                    yield return new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
                }
            }

            [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Linear search under KeyComparer that returns -1 when the key is absent. With at most
            /// three entries, this takes the place of hashing.
            /// </summary>
            private int FindIndex(TKey key)
            {
                ExceptionUtil.VerifyNotNull(key, nameof(key));

                for (int i = 0; i < _keys.Length; i++)
                {
                    if (KeyComparer.Equals(key, _keys[i]))
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// State for more than MaxSize entries, backed by a standard Dictionary that handles
        /// lookups and duplicate checks.
        /// </summary>
        private sealed class LargeDictionary : IChangeableDictionary
        {
            private readonly Dictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();

            /// <summary>
            /// Copies the entries of the array state, whose keys are already distinct because of
            /// the FindIndex checks before each insert.
            /// </summary>
            public LargeDictionary(TKey[] keys, TValue[] values)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    _dict[keys[i]] = values[i];
                }
            }

            public ICollection<TKey> Keys => _dict.Keys;

            public ICollection<TValue> Values => _dict.Values;

            public int Count => _dict.Count;

            /// <summary>
            /// Dictionary.Add throws for an existing key, which matches the duplicate rule of the
            /// array state. The ref argument is left unchanged, because growing never changes the
            /// state here.
            /// </summary>
            public void Add(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                _dict.Add(key, value);
            }

            public bool ContainsKey(TKey key)
            {
                return _dict.ContainsKey(key);
            }

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
            {
                return _dict.GetEnumerator();
            }

            public void Put(TKey key, TValue value, ref IChangeableDictionary dictionary)
            {
                _dict[key] = value;
            }

            public bool Remove(TKey key, ref IChangeableDictionary dictionary)
            {
                bool ret = _dict.Remove(key);
                // Once the count drops to MaxSize or fewer, the remaining entries move back to
                // arrays. Starting from four entries, one removal leaves three and switches the
                // state.
                if (_dict.Count <= SmallDictionary.MaxSize)
                {
                    dictionary = new SmallDictionary(_dict);
                }

                return ret;
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                return _dict.TryGetValue(key, out value);
            }

            [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return _dict.GetEnumerator();
            }
        }
    }
}
