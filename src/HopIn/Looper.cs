/*
 * Scans a row of transforms once to find the one with the smallest x and the one with the largest
 * x.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HopIn
{
    public class Looper : MonoBehaviour
    {
        /// <summary>
        /// Returns { leftmost, rightmost } of the list by x.
        /// </summary>
        public Transform[] DefineLastFirst(List<Transform> list)
        {
            // Both start from the first item, so an empty list throws and a one-item list returns
            // that item twice. The comparisons are strict, so on ties the earliest item keeps the
            // place.
            Transform first = list[0];
            Transform last = list[0];
            foreach (Transform item in list)
            {
                if (item.position.x < first.position.x)
                {
                    first = item;
                }
                if (item.position.x > last.position.x)
                {
                    last = item;
                }
            }
            return new[] { first, last };
        }
    }
}
