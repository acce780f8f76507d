/*
 * Moves a 2D ball that the player taps or keys into hops and turns its collisions into game
 * events. Keyboard or touch input in Update calls Movement, which sets a fixed velocity and a tilt
 * target that LateUpdate eases toward. Triggers above and under each circle drive a small
 * Direction state that scores a pass through the circle. Colliding with a line or reaching the
 * camera edge ends the round. Results go out through static events, and GameManager supplies the
 * shared game-over flag, the camera and the hurt effect.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace HopIn
{
    public class MovePlayer : MonoBehaviour
    {
        /// <summary>
        /// Tracks which side of a circle the ball entered first, so a crossing is scored only once
        /// the opposite trigger is reached.
        /// </summary>
        private enum Direction
        {
            None,
            Down,
            Up
        }

        /// <summary>
        /// Counts game overs for this component and is never reset by SetUpInitProperties, so it
        /// carries across rounds.
        /// </summary>
        int ad_counter = 0;

        private Direction BallFlyTo = Direction.None;

        [SerializeField]
        private bool isFreezeOnCircle;

        public float velocityX;
        public float velocityY;


        private Rigidbody2D rigidPlayer;
        private SpriteRenderer spriteRenPlayer;
        private SpriteRenderer spriteRenHurtsEff;
        private CircleCollider2D circleCollPlayer;
        private GameManager gameManager;
        private Quaternion targetRotation;

        private Animator animHurtsEff;

        private Vector3 initPlayerPos;
        private bool canPlay;
        private float gravityInit;

        private int tapCount = 0;


        public delegate void GamePlayAction();

        public delegate void GlobalGameAction();

        //The action menu for which clients can subscribe to receive union score
        public delegate void MenuAction(int score, GameObject obj);
        public static event GamePlayAction OnLoopItemps;
        public static event GlobalGameAction OnGameOver;
        public static event MenuAction OnScoreUp;
        public static event GamePlayAction OnHop;
        public static event GamePlayAction OnEyeInCircle;

        private void Awake()
        {
            // Initial position and gravity are cached here, before any reset changes them, and are
            // restored on each new round.
            initPlayerPos = transform.position;
            rigidPlayer = GetComponent<Rigidbody2D>();
            spriteRenPlayer = GetComponent<SpriteRenderer>();
            circleCollPlayer = GetComponent<CircleCollider2D>();
            gravityInit = rigidPlayer.gravityScale;
        }

        private void Start()
        {
            gameManager = GameManager.instance;
			 

            spriteRenHurtsEff = gameManager.hurtsEffect.GetComponent<SpriteRenderer>(); 
            animHurtsEff = gameManager.hurtsEffect.GetComponent<Animator>();
            rigidPlayer = GetComponent<Rigidbody2D>();
            spriteRenPlayer = GetComponent<SpriteRenderer>();
            circleCollPlayer = GetComponent<CircleCollider2D>();
            spriteRenHurtsEff.enabled = false;
            animHurtsEff.SetBool("IsHurt", false);

            circleCollPlayer.enabled = true;
            spriteRenPlayer.enabled = true;

            rigidPlayer.simulated = false;
            rigidPlayer.gravityScale = gravityInit;
            BallFlyTo = Direction.None;
            canPlay = true;
            tapCount = 0;


            // The player starts Delta units left of the camera's x but keeps its original y and z.
            float posX = gameManager.mainCamera.transform.position.x - gameManager.Delta;
            transform.position = new Vector3(posX, initPlayerPos.y, initPlayerPos.z);
            transform.rotation = Quaternion.Euler(Vector3.zero);

            targetRotation = Quaternion.Euler(Vector3.zero);
            // Repeats the reset above; SetUpInitProperties uses the hurt-effect components and
            // gameManager, so it needs Start to have run first.
            SetUpInitProperties();
        }
        /// <summary>
        /// Puts the player back in the waiting state: physics off until the first tap, no flight
        /// direction, hurt effect hidden and rotation cleared.
        /// </summary>
        public void SetUpInitProperties()
        {
            rigidPlayer = GetComponent<Rigidbody2D>();
            spriteRenPlayer = GetComponent<SpriteRenderer>();
            circleCollPlayer = GetComponent<CircleCollider2D>();
            spriteRenHurtsEff.enabled = false;
            animHurtsEff.SetBool("IsHurt", false);

            circleCollPlayer.enabled = true;
            spriteRenPlayer.enabled = true;

            rigidPlayer.simulated = false;
            rigidPlayer.gravityScale = gravityInit;
            BallFlyTo = Direction.None;
            canPlay = true;
            tapCount = 0;


            float posX = gameManager.mainCamera.transform.position.x - gameManager.Delta;
            transform.position = new Vector3(posX, initPlayerPos.y, initPlayerPos.z);
            transform.rotation = Quaternion.Euler(Vector3.zero);

            targetRotation = Quaternion.Euler(Vector3.zero);
        }

		 
        private void Update()
        {
            if (canPlay && !gameManager.IsGameOver)
            {
                // A key press wins over touch in the same frame, and only the first touch's Began
                // phase counts, so holding a finger does not repeat hops.
                if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.D))
                {
                    Movement();
                }
                else if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        Movement();
                    }
                }
            }
        }

        private void LateUpdate()
        {
            if (!GameManager.instance.IsGameOver)
            {
                // The hurt effect follows the player only while playing, so after a game over it
                // stays where the player died.
                gameManager.hurtsEffect.transform.position = transform.position;
            }

            // This tests the quaternion's z component, not an angle: after a reset the target is
            // identity with z 0, so no easing runs. A tilt of -34 degrees gives z = sin(-17
            // degrees), about -0.29, so easing runs.
            if (!Mathf.Approximately(targetRotation.z, 0f))
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5f);
            }
        }

        private void Movement()
        {
            // The first tap of a round turns physics on and hides the tap prompt; until then the
            // ball hangs in place.
            if (tapCount == 0)
            {
                rigidPlayer.simulated = true;
                MenuManager.Instance.tapToJump.SetActive(false);
            }
                

            // Each hop replaces the velocity outright, so every hop is the same whatever the ball
            // was doing.
            rigidPlayer.velocity = new Vector2(velocityX, velocityY);
            // The tilt is relative: each hop aims 34 degrees further clockwise from the current
            // angle.
            float RotationAngle = transform.eulerAngles.z - 34;
            targetRotation = Quaternion.Euler(0f, 0f, RotationAngle);

            if (OnHop != null)
            {
                OnHop();
            }
                

            AudioManager.instance.PlayHop();
            tapCount++;
        }

        private void OnCollisionEnter2D(Collision2D coll)
        {
            // Touching the lower part of a circle only plays a sound and keeps input on; any
            // collider whose name contains "Line" ends the round.
            if (coll.collider.name == "СirclePartDown")
            {
                AudioManager.instance.PlayBounce();
                canPlay = true;
            }
            else if (coll.collider.name.Contains("Line"))
            {
                GameOver();
            }

        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.name == "CameraEdge")
            {
                GameOver();
            }
            else if (other.name.Contains("LoopColliderItems"))
            {
                if (OnLoopItemps != null)
                {
                    OnLoopItemps();
                }
                    
            }

            else if (other.name.Contains("Acorn"))
            {
                // The acorn is deactivated before the event so it cannot be picked up twice; it is
                // worth one point.
                other.gameObject.SetActive(false);
                AudioManager.instance.PlayAcornPickup();
                if (OnScoreUp != null)
                {
                    OnScoreUp(1, other.gameObject);
                }
            }
            else if (other.name == "AboveCircle")
            {
                // Entering from above first records Down; entering above again while already Down
                // does nothing. Reaching Above while Up means the ball came up through the circle,
                // worth 3.
                if (BallFlyTo == Direction.None)
                {
                    BallFlyTo = Direction.Down;

                }
                else if (BallFlyTo == Direction.Up)
                {
                    CircleCross(3, other.gameObject);
                }

            }
            else if (other.name == "UnderCircle")
            {
                // Entering from below first records Up; reaching Under while Down means the ball
                // fell through the circle, worth 2.
                if (BallFlyTo == Direction.None)
                {
                    BallFlyTo = Direction.Up;
                }
                else if (BallFlyTo == Direction.Down)
                {
                     CircleCross(2, other.gameObject);
                }

            }
        }


        private void GameOver()
        {
            gameManager.IsGameOver = true;
			 
			 

            canPlay = false;

            circleCollPlayer.enabled = false;
            // Gravity goes back to its initial value and simulation stops, so the body freezes
            // where the round ended.
            rigidPlayer.gravityScale = gravityInit;
            rigidPlayer.simulated = false;
            spriteRenPlayer.enabled = false;

            spriteRenHurtsEff.enabled = true;
            animHurtsEff.SetBool("IsHurt", true);
            print("ads");
            ad_counter++;
            print("" + ad_counter);
            // An ad is tried on every second game over: counter 1 skips, 2 shows if one is ready,
            // 3 skips.
            if (Advertisement.IsReady () && ad_counter % 2 == 0) {
			    Advertisement.Show ();
			}
            AudioManager.instance.PlayGameOver();
            if (OnGameOver != null)
            {
                OnGameOver();
            }
                
        }


        /// <summary>
        /// Sends the score and circle events, then expects circleObj's parent to carry a Circle
        /// component, which is hidden and recolored. Resetting the direction lets the next circle
        /// be scored.
        /// </summary>
        private void CircleCross(int scoresToAdd, GameObject circleObj)
        {
            if (OnScoreUp != null)
            {
                OnScoreUp(scoresToAdd, circleObj);
            }
                

            if (OnEyeInCircle != null)
            {
                OnEyeInCircle();
            }
                

            AudioManager.instance.PlayInCircle();
            var circle = circleObj.transform.parent.gameObject.GetComponent<Circle>();
            circle.Hide();
            circle.CirleColorChange();
            BallFlyTo = Direction.None;
            canPlay = true;
        }
    }
}
