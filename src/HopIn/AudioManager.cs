/*
 * Plays the game's sound clips, each on demand, through one AudioSource. Awake stores the instance
 * in a static field for callers, which need source and the clip assigned first.
 */
using UnityEngine;

namespace HopIn
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        public AudioSource source;
        public AudioClip hop;
        public AudioClip bounce;
        public AudioClip acornPickup;
        public AudioClip gameOver;
        public AudioClip inCircle;

        private void Awake()
        {
            // The last instance to wake wins; until one wakes, the field stays null.
            instance = this;
        }

        public void PlayHop()
        {
            source.PlayOneShot(hop);
        }

        public void PlayBounce()
        {
            source.PlayOneShot(bounce);
        }

        public void PlayAcornPickup()
        {
            source.PlayOneShot(acornPickup);
        }

        public void PlayGameOver()
        {
            source.PlayOneShot(gameOver);
        }

        public void PlayInCircle()
        {
            source.PlayOneShot(inCircle);
        }
    }
}
