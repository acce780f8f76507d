/*
 * A ring that can hide itself or cycle its sprite colour, wrapping around: with three colours,
 * successive changes pick index 1, 2, 0.
 */
using UnityEngine;

namespace HopIn
{
    public class Circle : MonoBehaviour
    {
        public Color[] colors;

        private int colorIndex;

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void CirleColorChange()
        {
            colorIndex = (colorIndex + 1) % colors.Length;
            GetComponent<SpriteRenderer>().color = colors[colorIndex];
        }
    }
}
