/*
 * Drives a fresh Scene for each test through Scene.Do, then checks the captured console log and
 * the state of the objects. Each test's constructor redirects the console and builds the scene.
 * Play clears the captured text and runs the commands. Dispose clears the engine, so the next
 * test's Find and frames see only its own objects. Exact log assertions depend on the order in
 * which the static event printers and the AudioSource write. A few tests also step the engine or
 * add objects directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HopIn.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HopIn.Tests
{
    /// <summary>
    /// Plays the example's scene through its own commands; events, sounds and ads are read from the console.
    /// </summary>
    public class GameTests : IDisposable
    {
        readonly StringWriter output = new();
        readonly Scene scene;

        public GameTests()
        {
            // Redirected before the scene is built, so everything the scene prints goes into this
            // writer.
            Console.SetOut(output);
            scene = new Scene();
        }

        /// <summary>
        /// Engine.Clear does not reset the static instance fields; the next Scene's first frame
        /// sets them again.
        /// </summary>
        public void Dispose() => Engine.Clear();

        string Play(params string[] commands)
        {
            // Clearing first means each call returns only what its own commands printed; the
            // status lines that Do returns are discarded.
            output.GetStringBuilder().Clear();
            Array.ForEach(commands, c => scene.Do(c));
            return output.ToString();
        }

        /// <summary>
        /// Counts occurrences by splitting: "a OnHop b OnHop" splits into three parts, which gives
        /// 2.
        /// </summary>
        static int Count(string log, string text) => log.Split(text).Length - 1;

        [Fact]
        public void TapStartsPhysicsHopsAndTilts()
        {
            Assert.Equal("OnHop\nsound: hop\n", Play("space"));
            Assert.True(scene.ball.GetComponent<Rigidbody2D>().simulated);
            Assert.Equal(new Vector2(2, 5), scene.ball.GetComponent<Rigidbody2D>().velocity);
            Assert.False(scene.prompt.activeSelf);
            Play("wait 1");
            // After 50 frames the tilt is about -34 degrees, which reads back as 326 in the 0..360
            // range, within 1 degree.
            Assert.Equal(326f, scene.ball.transform.eulerAngles.z, 1f);
            Assert.Equal(scene.ball.transform.position, scene.hurt.transform.position);
        }

        [Fact]
        public void DAndATouchThatBeginsHopButOtherTouchesDoNot()
        {
            // An Ended touch is queued before the frame, and the empty log shows that it causes no
            // hop.
            Engine.Touch(TouchPhase.Ended);
            Assert.Equal("", Play("wait 0.02"));
            // One hop each: d presses the D key, and touch adds a Began touch.
            Assert.Equal(2, Count(Play("d", "touch"), "OnHop"));
        }

        [Fact]
        public void RingPassScoresByDirectionAndTheSameSideTwiceScoresNothing()
        {
            var ring = GameObject.Find("Ring");
            // Entering the top part twice in a row prints nothing.
            Assert.Equal("", Play("enter AboveCircle", "enter AboveCircle"));
            // Entering the bottom part next scores 2 from UnderCircle. The test then expects that
            // ring hidden and its colour at the second entry.
            Assert.Equal("OnScoreUp 2 UnderCircle\nOnEyeInCircle\nsound: incircle\n", Play("enter UnderCircle"));
            Assert.False(ring.activeSelf);
            Assert.Equal(new Color(0, 1, 0), ring.GetComponent<SpriteRenderer>().color);
            // With the first ring hidden its parts are inactive, so these names reach the second
            // ring, where the expected score is 3.
            Assert.StartsWith("OnScoreUp 3 AboveCircle", Play("enter UnderCircle", "enter AboveCircle"));
        }

        [Fact]
        public void AcornScoresOnceAndIsGone()
        {
            var acorn = GameObject.Find("Acorn");
            // Here the sound comes before the score event, the reverse of the ring pass above.
            Assert.Equal("sound: acorn\nOnScoreUp 1 Acorn\n", Play("enter Acorn"));
            Assert.False(acorn.activeSelf);
        }

        [Fact]
        public void HittingALineLosesAndNoTapIsTakenAfter()
        {
            Assert.EndsWith("sound: gameover\nOnGameOver\n", Play("space", "hit Line"));
            Assert.True(GameManager.instance.IsGameOver);
            Assert.False(scene.ball.GetComponent<Rigidbody2D>().simulated);
            Assert.False(scene.ball.GetComponent<SpriteRenderer>().enabled);
            Assert.False(scene.ball.GetComponent<CircleCollider2D>().enabled);
            Assert.True(scene.hurt.GetComponent<SpriteRenderer>().enabled);
            Assert.True(scene.hurt.GetComponent<Animator>().GetBool("IsHurt"));
            // After the loss, neither input prints anything.
            Assert.Equal("", Play("space", "touch"));
        }

        [Fact]
        public void AdShowsOnEverySecondLossAcrossRestarts()
        {
            // Losses count across restarts: the first loss shows no ad, the second (entering the
            // camera edge) shows one, and the third does not.
            Assert.DoesNotContain("ad shown", Play("hit Line", "restart"));
            Assert.Contains("ad shown", Play("enter CameraEdge", "restart"));
            Assert.DoesNotContain("ad shown", Play("hit Line"));
        }

        [Fact]
        public void BottomOfARingBouncesAndLoopItemsAreAnnounced()
        {
            // Hitting the ring's bottom part only bounces and does not end the game.
            Assert.Equal("sound: bounce\nOnLoopItemps\n", Play("hit СirclePartDown", "enter LoopColliderItems"));
            Assert.False(GameManager.instance.IsGameOver);
        }

        [Fact]
        public void RestartPutsTheBallBackDeltaLeftOfTheCamera()
        {
            Play("space", "wait 0.5", "hit Line");
            // The camera is moved after the loss and before the restart, so the expected start x
            // comes from the camera: 5 minus Delta 3 gives 2.
            scene.camera.transform.position = new Vector3(5, 0, 0);
            Play("restart");
            Assert.False(GameManager.instance.IsGameOver);
            Assert.Equal(2f, scene.ball.transform.position.x);
            Assert.False(scene.ball.GetComponent<Rigidbody2D>().simulated);
            Assert.True(scene.ball.GetComponent<SpriteRenderer>().enabled);
            Assert.False(scene.hurt.GetComponent<SpriteRenderer>().enabled);
            Assert.True(scene.prompt.activeSelf);
            Play("space");
            Assert.False(scene.prompt.activeSelf);
        }

        [Fact]
        public void CloudsDriftAndRecycleWhileMountainsWaitForTheBall()
        {
            // Clouds start at -4, 0, 4 and drift 9 to the left, reaching -13, -9, -5. The expected
            // values put the first two 12 further right, three widths of 4.
            Play("wait 9");
            Assert.Equal(new[] { -1f, 3f, -5f }, scene.background.clouds.Select(c => MathF.Round(c.position.x)));
            // Without a hop the mountains are expected to stay at their start position.
            Assert.Equal(-6f, scene.background.mountains[0].position.x);
            Play("space", "wait 1");
            Assert.True(scene.background.mountains[0].position.x < -6f);
        }

        [Fact]
        public void MountainsAreNotRecycledAfterALoss()
        {
            Play("space", "hit Line", "wait 13");
            // Thirteen seconds after the loss, the first mountain is expected to be past -12, not
            // brought back to the right.
            Assert.True(scene.background.mountains[0].position.x < -12f);
        }

        [Fact]
        public void ChangeRigidFollowsANewPlayer()
        {
            // An unsimulated body with velocity along x only. After ChangeRigid the test expects
            // the mountains to follow it.
            var body = new GameObject("NewBall").AddComponent<Rigidbody2D>();
            body.simulated = false;
            body.velocity = new Vector2(1, 0);
            GameManager.instance.Player = body.gameObject;
            scene.background.ChangeRigid();
            Play("wait 1");
            Assert.True(scene.background.mountains[0].position.x < -6f);
        }

        [Fact]
        public void LooperFindsTheEndsWhateverTheOrder()
        {
            var clouds = scene.background.clouds;
            // Given out of order, the ends are still clouds[0] at -4 and clouds[2] at 4.
            var ends = scene.background.GetComponent<Looper>().DefineLastFirst(new List<Transform> { clouds[1], clouds[0], clouds[2] });
            Assert.Equal(new[] { clouds[0], clouds[2] }, ends);
        }

        [Fact]
        public void SingletonKeepsTheFirstInstanceOrMakesAHiddenOne()
        {
            var first = GameObject.Find("MenuManager").GetComponent<MenuManager>();
            var copy = new GameObject("Copy").AddComponent<MenuManager>();
            Engine.Step(Scene.Frame);
            // The extra copy is expected to be destroyed at its first frame, and a destroyed
            // object compares equal to null.
            Assert.True(copy.gameObject == null);
            Assert.Same(first, MenuManager.Instance);
            Engine.Clear();
            // After Clear, Instance is expected to return a MenuManager that has been added but
            // not yet woken.
            var early = new GameObject("Early").AddComponent<MenuManager>();
            Assert.Same(early, MenuManager.Instance);
            Engine.Step(Scene.Frame);
            Assert.True(early.gameObject != null);
            Engine.Clear();
            // With nothing left after the second Clear, Instance is expected to make its own
            // object with HideAndDontSave flags.
            Assert.Equal(HideFlags.HideAndDontSave, MenuManager.Instance.gameObject.hideFlags);
        }
    }
}
