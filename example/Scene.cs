/*
 * Sets up a headless run of the game. The constructor creates each object around one component and
 * wires the ball, the hurt effect, the prompt, the managers, the parallax rows and two rings. It
 * then steps one frame so that their Awake and Start run. Main prints the first status and then
 * one status line for each input line. Do turns a command into input for the next frame, into a
 * number of frames, or into a message sent straight to the ball. Status then reads back the ball,
 * the game-over flag, the prompt, the hurt effect and both background rows. The static constructor
 * prints each MovePlayer event to the console, where the tests read it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace HopIn.Example
{
    /// <summary>
    /// Does the engine's part: builds the scene in code, then plays it from commands, one a line.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Seconds per simulated frame. Wait converts seconds into a count of these frames, so wait
        /// 1 is 50 frames, and each single-input command steps exactly one frame.
        /// </summary>
        public const float Frame = 0.02f;

        public GameObject ball;
        public GameObject hurt;
        public GameObject prompt;
        public Camera camera;
        public Parallax background;

        /// <summary>
        /// A static constructor runs once per process, however many scenes are built (each test
        /// builds one). So every raise of a static MovePlayer event prints exactly one line.
        /// </summary>
        static Scene()
        {
            MovePlayer.OnHop += () => Console.WriteLine("OnHop");
            MovePlayer.OnScoreUp += (score, obj) => Console.WriteLine($"OnScoreUp {score} {obj.name}");
            MovePlayer.OnEyeInCircle += () => Console.WriteLine("OnEyeInCircle");
            MovePlayer.OnLoopItemps += () => Console.WriteLine("OnLoopItemps");
            MovePlayer.OnGameOver += () => Console.WriteLine("OnGameOver");
        }

        public Scene()
        {
            camera = Add<Camera>("Main Camera", 0, 0);
            ball = Add<Rigidbody2D>("Ball", 0, 0).gameObject;
            ball.AddComponent<SpriteRenderer>();
            ball.AddComponent<CircleCollider2D>();
            var player = ball.AddComponent<MovePlayer>();
            player.velocityX = 2;
            // The tests expect a hop to leave the body with exactly this velocity, (2, 5).
            player.velocityY = 5;
            hurt = Add<SpriteRenderer>("HurtsEffect", 0, 0).gameObject;
            hurt.AddComponent<Animator>();
            // A bare object whose active flag serves as the tap prompt. GameManager.Restart turns
            // it back on, and the tests expect a hop to turn it off.
            prompt = new GameObject("TapToJump");
            Add<MenuManager>("MenuManager", 0, 0).tapToJump = prompt;

            var audio = Add<AudioManager>("AudioManager", 0, 0);
            audio.source = audio.gameObject.AddComponent<AudioSource>();
            audio.hop = new AudioClip { name = "hop" };
            audio.bounce = new AudioClip { name = "bounce" };
            audio.acornPickup = new AudioClip { name = "acorn" };
            audio.gameOver = new AudioClip { name = "gameover" };
            audio.inCircle = new AudioClip { name = "incircle" };

            var manager = Add<GameManager>("GameManager", 0, 0);
            manager.Player = ball;
            manager.hurtsEffect = hurt;
            manager.mainCamera = camera;
            // A test expects Restart to put the ball this far left of the camera: with the camera
            // at x 5, the ball goes to x 2.
            manager.Delta = 3;

            background = Add<Parallax>("Background", 0, 0);
            background.gameObject.AddComponent<Looper>();
            // Each row has three pieces one width apart, centred on 0. Clouds sit at x -4, 0, 4
            // and y 3; mountains sit at x -6, 0, 6 and y -2.
            background.clouds = Pieces("Cloud", 4, 3);
            background.mountains = Pieces("Mountain", 6, -2);
            background.speedClouds = 1;
            background.speedMountains = 0.5f;

            // Two rings, at x 4 and x 10, each with its parts as children. Each ring has an acorn
            // up and to its right, at x 7 or 13 and y 1.
            for (int i = 0; i < 2; i++)
            {
                var ring = Add<Circle>("Ring", 4 + 6 * i, 0);
                ring.gameObject.AddComponent<SpriteRenderer>();
                // Circle starts at index 0, so its first colour change picks green, which a test
                // checks.
                ring.colors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
                foreach (string part in new[] { "AboveCircle", "UnderCircle", "СirclePartDown", "Line" })
                {
                    // Parented to the ring, each part counts as inactive once the ring is hidden.
                    // Find and the frame loop then skip it, so the same part names reach the
                    // second ring.
                    Add<BoxCollider2D>(part, 4 + 6 * i, 0).transform.parent = ring.transform;
                }
                Add<CircleCollider2D>("Acorn", 7 + 6 * i, 1);
            }
            // Only the names of these two objects are used. The tests treat entering CameraEdge as
            // a loss and expect entering LoopColliderItems to raise OnLoopItemps.
            Add<BoxCollider2D>("CameraEdge", -9, 0);
            Add<BoxCollider2D>("LoopColliderItems", 12, 0);
            // This frame runs Awake and Start for every behaviour added above. That sets
            // GameManager.instance, which Do and Status read, before any command runs.
            Engine.Step(Frame);
        }

        public static void Main()
        {
            var scene = new Scene();
            Console.WriteLine(scene.Status());
            // Reads until the end of input, printing either the status line or the error text for
            // each command.
            for (string line; (line = Console.ReadLine()) != null;)
            {
                Console.WriteLine(scene.Do(line));
            }
        }

        /// <summary>
        /// Runs one command: space, d, touch, wait SECONDS, enter NAME, hit NAME or restart; returns the status line.
        /// </summary>
        public string Do(string line)
        {
            // Splits into at most two words, so a name may contain spaces; wait 1 gives the name
            // 1.
            string[] words = line.Trim().Split(' ', 2);
            string name = words.Length > 1 ? words[1].Trim() : "";
            // Evaluated for every command, though only enter and hit use it. Find skips inactive
            // objects, so a hidden ring's parts or a taken acorn give null.
            var target = GameObject.Find(name)?.GetComponent<Collider2D>();
            switch (words[0])
            {
                case "space":
                case "d":
                    // Input lasts a single frame: the key is added here, Update reads it during
                    // this step, and the step clears it at its end.
                    Engine.Press(words[0] == "d" ? KeyCode.D : KeyCode.Space);
                    Engine.Step(Frame);
                    break;
                case "touch":
                    Engine.Touch(TouchPhase.Began);
                    Engine.Step(Frame);
                    break;
                // When the argument does not parse, the command falls through to default and is
                // reported as an unknown command.
                case "wait" when float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    // Rounded to whole frames: wait 0.5 is 25 frames, while wait 0.01 rounds to 0
                    // and steps nothing.
                    for (int frames = (int)Math.Round(seconds / Frame); frames > 0; frames--)
                    {
                        Engine.Step(Frame);
                    }
                    break;
                // This case is checked before the plain enter and hit cases. An unknown or
                // inactive name therefore returns at once, without sending anything or stepping a
                // frame.
                case "enter" or "hit" when target == null:
                    return "no active object named " + name;
                case "enter":
                    // Sent directly to the ball's behaviours, because the engine detects no
                    // contacts. No frame is stepped, so the status shows the effect of this
                    // message alone.
                    ball.SendMessage("OnTriggerEnter2D", target);
                    break;
                case "hit":
                    // Only the collider field of the collision is filled in.
                    ball.SendMessage("OnCollisionEnter2D", new Collision2D { collider = target });
                    break;
                case "restart":
                    // Runs the restart path directly, without stepping a frame.
                    GameManager.instance.Restart();
                    break;
                default:
                    return "unknown command: " + line;
            }
            return Status();
        }

        public string Status()
        {
            Vector3 p = ball.transform.position;
            float tilt = ball.transform.eulerAngles.z;
            // The third format section prints a value that rounds to zero as 0.00 rather than
            // -0.00. Tilt is mapped from 0..360 into -180..180, so a tilt of 326 prints as -34.
            return FormattableString.Invariant($"ball x={p.x:0.00;-0.00;0.00} y={p.y:0.00;-0.00;0.00} tilt={(tilt > 180 ? tilt - 360 : tilt):0} ")
                + (ball.GetComponent<SpriteRenderer>().enabled ? "shown" : "hidden")
                + $" gameover={GameManager.instance.IsGameOver} prompt={prompt.activeSelf}"
                + $" hurt={hurt.GetComponent<SpriteRenderer>().enabled} clouds={Xs(background.clouds)} mountains={Xs(background.mountains)}";
        }

        /// <summary>
        /// Lists pieces in list order, which need not run left to right once pieces are moved; one
        /// test sees -1, 3, -5.
        /// </summary>
        static string Xs(List<Transform> row) => string.Join(",", row.Select(t => t.position.x.ToString("0.0;-0.0;0.0", CultureInfo.InvariantCulture)));

        static List<Transform> Pieces(string name, float width, float y)
        {
            return Enumerable.Range(-1, 3).Select(i =>
            {
                var piece = Add<BoxCollider2D>(name, i * width, y);
                // Each box is as wide as the spacing, so the pieces of a row meet end to end.
                piece.size = new Vector2(width, 1);
                return piece.transform;
            }).ToList();
        }

        /// <summary>
        /// Each object starts at z 0, and its component waits for Awake and Start until the next
        /// engine step.
        /// </summary>
        static T Add<T>(string name, float x, float y) where T : Component
        {
            var obj = new GameObject(name);
            obj.transform.position = new Vector3(x, y, 0);
            return obj.AddComponent<T>();
        }
    }
}
