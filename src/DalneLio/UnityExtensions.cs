using System.Collections.Generic;
using UnityEngine;

namespace DalneLio
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Destroys every child; as with Destroy, they go at the end of the frame.
        /// </summary>
        public static void RemoveAllChildren(this GameObject gameObject)
        {
            var children = new List<GameObject>();
            foreach (Transform child in gameObject.transform)
            {
                children.Add(child.gameObject);
            }
            foreach (GameObject child in children)
            {
                Object.Destroy(child);
            }
        }

        public static RectTransform rectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>
        /// The value for key, or 0 if it has none.
        /// </summary>
        public static int GetAfterCheck(this Dictionary<int, int> dictionary, int key)
        {
            int value;
            dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}
