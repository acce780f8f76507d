/*
 * Scrolls background cloud and mountain layers left and recycles pieces that have moved too far
 * from the player. Update drifts clouds all the time and mountains only while the player moves
 * right. Two self-restarting coroutines call RePlace on a timer, and RePlace uses Looper to find
 * each list's first and last piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HopIn
{
    public class Parallax : MonoBehaviour
    {
        private enum ParallaxedObj
        {
            Cloud,
            Mountain
        }

        public List<Transform> clouds;
        public List<Transform> mountains;
        public float speedClouds;
        public float speedMountains;

        private Rigidbody2D rigidPlayer;
        private GameManager gameManager;
        private Looper looper;

        private float mountainWidth;
        private float cloudBlockWidth;

        private void Awake()
        {
            // Piece width is the collider width times the x scale; for example, size 10 at scale 2
            // gives 20, and that is also the spacing used when recycling.
            mountainWidth = mountains[0].GetComponent<BoxCollider2D>().size.x * mountains[0].transform.localScale.x;
            cloudBlockWidth = clouds[0].GetComponent<BoxCollider2D>().size.x * clouds[0].transform.localScale.x;
        }

        private void Start()
        {
            gameManager = GameManager.instance;
            rigidPlayer = gameManager.Player.GetComponent<Rigidbody2D>();
            looper = GetComponent<Looper>();

            //What time will be checked if the background is Parallaxed
            StartCoroutine(Check(8F, ParallaxedObj.Cloud, clouds));
            StartCoroutine(Check(13F, ParallaxedObj.Mountain, mountains));
        }

        private void Update()
        {
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].Translate(Vector3.left * Time.deltaTime * speedClouds);
            }

            // Mountains move only while the player's rigidbody moves right, so they stop with the
            // player.
            if (rigidPlayer.velocity.x > 0)
            {
                for (int i = 0; i < mountains.Count; i++)
                {
                    mountains[i].Translate(Vector3.left * Time.deltaTime * speedMountains);
                }
            }
        }

        /// <summary>
        /// Each run recycles once, waits, then starts a new copy of itself. Clouds are checked
        /// every 8 seconds and mountains every 13; mountain recycling is skipped while the game is
        /// over but still rescheduled.
        /// </summary>
        private IEnumerator Check(float waitTime, ParallaxedObj pObj, List<Transform> pList)
        {
            if (pObj == ParallaxedObj.Cloud)
            {
                RePlace(clouds, cloudBlockWidth);
            }
            else if (pObj == ParallaxedObj.Mountain && !gameManager.IsGameOver)
            {
                RePlace(mountains, mountainWidth);
            }

            yield return new WaitForSeconds(waitTime);

            StartCoroutine(Check(waitTime, pObj, pList));
        }

        private void RePlace(List<Transform> list, float xOffset)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // First and last are looked up again each pass, so one call can move several
                // pieces in turn.
                Transform[] lastAndFirst = looper.DefineLastFirst(list);
                Transform first = lastAndFirst[0];

                //PlayerPos-first.x
                float delta = Mathf.Abs(gameManager.Player.transform.position.x - first.position.x);
                if (delta > xOffset)
                {
                    Transform last = lastAndFirst[1];
                    first.position = new Vector3(last.position.x + xOffset, first.position.y, first.position.z);
                }
            }
        }

        /// <summary>
        /// Reads the rigidbody again from gameManager.Player; the cached one is used by Update's
        /// mountain check.
        /// </summary>
        public void ChangeRigid()
        {
            rigidPlayer = gameManager.Player.GetComponent<Rigidbody2D>();
        }
    }
}
