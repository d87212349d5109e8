/*
 * Helpers for the skin's setup code that report where a failure happened and build prefab copies
 * inside expressions. TryCatchThrow names the field whose block failed, and ThrowIfNull and
 * ThrowIfOutOfBounds name the index of the failing element, so nesting them locates an error by
 * field and element. ClonePrefab keeps every copy under one holder, made on first use and kept
 * across scene loads. WithComponent and GetChild return their input, so calls can be chained.
 */
using System;
using UnityEngine;

namespace SeiaHuntress {

    internal static class Helpers {
        /// <summary>
        /// Holds the prefab clones. It stays inactive, so nothing on a clone runs; the instances a
        /// skin spawns from them are active.
        /// </summary>
        private static GameObject prefabHolder;

        /// <summary>
        /// Every exception, an ElementException included, comes out wrapped, so an element's index
        /// is found on InnerException.
        /// </summary>
        internal static void TryCatchThrow(string fieldName, Action action) {
            try {
                action();
            } catch (Exception e) {
                throw new FieldException(fieldName, e);
            }
        }

        internal static T ThrowIfNull<T>(int index, string message, T value) {
            // The second test catches a destroyed Unity object, whose reference is not null but
            // whose bool conversion is false.
            if (value == null || value is UnityEngine.Object obj && !obj) {
                throw new ElementException(index, message);
            }
            return value;
        }

        /// <summary>
        /// A null array throws NullReferenceException at Length, not ElementException.
        /// </summary>
        internal static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int position) {
            if (position < 0 || position >= array.Length) {
                throw new ElementException(index, message);
            }
            return array[position];
        }

        internal static GameObject ClonePrefab(GameObject prefab) {
            if (!prefabHolder) {
                prefabHolder = new GameObject("SeiaHuntressPrefabs");
                prefabHolder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabHolder);
            }
            GameObject clone = UnityEngine.Object.Instantiate(prefab, prefabHolder.transform);
            // Instantiate appends "(Clone)" to the name, and restoring it lets the copy be found
            // by the source's name.
            clone.name = prefab.name;
            return clone;
        }

        internal static GameObject WithComponent<T>(GameObject prefab, Action<T> setup) where T : Component {
            setup(prefab.AddComponent<T>());
            return prefab;
        }

        internal static Transform GetChild(Transform parent, int index, out Transform child) {
            child = parent.GetChild(index);
            return child;
        }
    }

    /// <summary>
    /// Message is the name of the field whose block failed; InnerException is why.
    /// </summary>
    internal class FieldException : Exception {
        internal FieldException(string fieldName, Exception innerException) : base(fieldName, innerException) {
        }
    }

    internal class ElementException : Exception {
        internal int Index { get; }

        internal ElementException(int index, string message) : base(message) {
            Index = index;
        }
    }
}
