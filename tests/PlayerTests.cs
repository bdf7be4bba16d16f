/*
 * Drives the example scene through simulated frames, mouse presses and axis input. Each test opens
 * a level through the GameScene built by SceneTest, acts through clicks or its Place helpers, then
 * reads the stock labels, the level's child containers or the Ticker's static flags. SceneTest
 * resets the Ticker to paused and not lost, so any play state checked here comes from calls made
 * inside the test.
 */
using System.Linq;
using System.Reflection;
using Com.BriroRex.Rush.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Com.BriroRex.Rush.Tests
{
    /// <summary>
    /// The title card, the menu, the camera and the panel answering the player on the example's
    /// scene.
    /// </summary>
    public class PlayerTests : SceneTest
    {
        [Fact]
        public void TitleCardBlinksUntilTheFirstClick()
        {
            scene.RunUntil(() => false, 120);
            // The expected opacity comes from the same clock: the sine of twice the time since
            // load, plus 1.2, clamped to 0.2..1. A sine of -0.5 gives 0.7, while any sine above
            // -0.2 saturates at 1.
            float alpha = Mathf.Clamp(Mathf.Sin(2 * Time.timeSinceLevelLoad) + 1.2f, 0.2f, 1);
            Assert.Equal(alpha, scene.TitleCard.GetComponent<Text>().color.a, 4);
            // The bound below 1 requires the sampled frame to fall outside the saturated part of
            // the curve.
            Assert.InRange(alpha, 0.2f, 0.99f);

            Input.SetMouseButtonDown(0);
            scene.Frame();
            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // checks that the click destroyed the card.
            Assert.True(scene.TitleCard == null);
        }

        [Fact]
        public void LevelButtonOpensItsLevelAndQuitComesBackToTheMenu()
        {
            CameraRotation rotation = scene.Camera.GetComponent<CameraRotation>();
            // Clears the private level3Prefab field by reflection, so the third button, at index
            // 2, has no prefab to open and the menu must stay up.
            typeof(LevelSelection).GetField("level3Prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene.Menu.GetComponent<LevelSelection>(), null);
            GameScene.Click(scene.LevelButtons[2]);
            Assert.True(scene.Menu.activeSelf);

            scene.OpenLevel(1);
            // The HUD sits directly under the level's instantiated root, the same lookup LevelPart
            // uses.
            Transform level = scene.Hud.transform.parent;
            Assert.Equal("Level1(Clone)", level.gameObject.name);
            Assert.Same(level.Find("CameraTarget"), rotation.Target);
            Assert.False(scene.Menu.activeSelf);

            // Menu opens the pause popin, and its Quit button removes the level; the following
            // frame lets the removal show before the checks.
            GameScene.Click(scene.HudPart<Button>("Menu"));
            GameScene.Click(scene.HudPart<Button>("Pause", "Quit"));
            scene.Frame();
            Assert.True(level == null);
            Assert.Null(rotation.Target);
            Assert.True(scene.Menu.activeSelf);
        }

        [Fact]
        public void CameraOrbitsItsTargetAndTheTileIconsTurnWithIt()
        {
            scene.OpenLevel(1);
            Transform camera = scene.Camera.transform;
            Vector3 target = camera.GetComponent<CameraRotation>().Target.position;
            Transform icon = scene.StockButtons[0].GetComponentInChildren<Image>().rectTransform;
            scene.Frame();
            float distance = (camera.position - target).magnitude;
            float yaw = camera.rotation.eulerAngles.y;
            float iconAngle = icon.rotation.eulerAngles.z;

            // Holding the axis for 25 frames must orbit the camera by 45 degrees, keeping both its
            // distance and its gaze on the target.
            Input.SetAxis("Horizontal", 1);
            scene.RunUntil(() => false, 25);
            Input.SetAxis("Horizontal", 0);
            scene.Frame();
            Assert.Equal(distance, (camera.position - target).magnitude, 3);
            // Forward minus the unit vector to the target, rounded to tenths, must be zero, so the
            // camera still faces its target.
            Assert.Equal(new Vector3(0, 0, 0), Rounded(camera.forward - (target - camera.position).normalized));
            float turn = Mathf.Clamp(camera.rotation.eulerAngles.y - yaw, -360, 360);
            Assert.Equal(45, turn, 1);
            // The icon's z angle follows the yaw change, and the modulo wraps it into 0..360.
            Assert.Equal((iconAngle + turn) % 360, icon.rotation.eulerAngles.z, 1);

            // Opened again under the turned camera, the icon keeps its angle to the yaw.
            GameScene.Click(scene.HudPart<Button>("Menu"));
            GameScene.Click(scene.HudPart<Button>("Pause", "Quit"));
            scene.Frame();
            scene.OpenLevel(1);
            icon = scene.StockButtons[0].GetComponentInChildren<Image>().rectTransform;
            scene.Frame();
            // Adding 720 keeps the sum positive before the modulo. Because wrapping can land just
            // below 360, a drift of 359.95 counts as no drift, just like 0.05.
            float drift = (icon.rotation.eulerAngles.z - camera.rotation.eulerAngles.y - iconAngle + yaw + 720) % 360;
            Assert.True(drift < 0.1f || drift > 359.9f, $"drift {drift}");
        }

        /// <summary>
        /// Each label reads the tag and then the count, and the labels are joined by commas.
        /// </summary>
        [Theory]
        [InlineData(1, "Arrow 2, Splitter 1")]
        [InlineData(3, "Conveyor 1")]
        public void StockHasOneButtonPerTileTypeAndAngleOfTheSolution(int pLevel, string pStock)
        {
            scene.OpenLevel(pLevel);
            scene.Frame();

            Assert.Equal(pStock, scene.StockLabels);
            // The Solution container holds no colliders at all.
            Assert.Empty(LevelPart("Solution").GetComponentsInChildren<Collider>());
        }

        [Fact]
        public void PlacedTileTakesOneFromTheStockAndTheNextOfItsKindIsHeld()
        {
            scene.OpenLevel(1);
            // Takes level 1's arrow at angle 0 onto the block at (2,0,0); the tile rests half a
            // unit up, at y 0.5.
            scene.Place(scene.StockButton(1, "Arrow", 0), new Vector3(2, 0, 0));
            Assert.Equal("Arrow 1, Splitter 1", scene.StockLabels);
            // Two arrows exist: the placed one, and the next one from the stock, held under the
            // pointer.
            Arrow[] arrows = LevelPart("Player").GetComponentsInChildren<Arrow>();
            Assert.Equal(2, arrows.Length);
            Assert.Equal(new Vector3(2, 0.5f, 0), arrows[0].transform.position);

            scene.PointAt(new Vector3(3, 0.5f, 2));
            scene.Frame();
            Assert.Equal(new Vector3(3, 0.5f, 2), arrows[1].transform.position);
            // Releasing the button drops the held arrow where the pointer is, and the arrow count
            // falls to 0.
            Input.SetMouseButtonUp(0);
            scene.Frame();
            Assert.Equal("Arrow 0, Splitter 1", scene.StockLabels);
        }

        [Fact]
        public void TakingATileIsRefusedWhilePlayingWithNoneLeftOrOntoAnOccupiedBlock()
        {
            scene.OpenLevel(1);
            scene.Play();
            GameScene.Click(scene.StockButton(1, "Arrow", 0));
            scene.Frame();
            Assert.Empty(LevelPart("Player").GetComponentsInChildren<Tile>());

            scene.Play();
            scene.Place(scene.StockButton(1, "Splitter", 0), new Vector3(2, 0, 2));
            // Level 1's only splitter is already placed, so this click takes nothing.
            GameScene.Click(scene.StockButton(1, "Splitter", 0));
            scene.Frame();
            Assert.Single(LevelPart("Player").GetComponentsInChildren<Tile>());

            // (2,0,2) already holds the splitter, so the arrow is refused and its count stays at
            // 2.
            scene.Place(scene.StockButton(1, "Arrow", 0), new Vector3(2, 0, 2));
            Assert.Equal("Arrow 2, Splitter 0", scene.StockLabels);
        }

        [Theory]
        [InlineData(1, "Splitter", "Arrow 2, Splitter 1")]
        [InlineData(3, "Conveyor", "Conveyor 1")]
        public void ClickOnAPlacedTileGivesItBack(int pLevel, string pTag, string pStock)
        {
            scene.OpenLevel(pLevel);
            scene.PlaceSolutionTile(pLevel, scene.Solution(pLevel).First(tile => tile.tag == pTag));
            // The press lands on the tile just placed; two frames pass before the stock and the
            // board are read.
            Input.SetMouseButtonDown(0);
            scene.Frame();
            scene.Frame();

            Assert.Equal(pStock, scene.StockLabels);
            Assert.Empty(LevelPart("Player").GetComponentsInChildren<Tile>());
        }

        [Fact]
        public void ToggleOnMeansPausedAndAfterALossItStaysOff()
        {
            scene.OpenLevel(1);
            Toggle playPause = scene.HudPart<Toggle>("PlayPause");
            Assert.True(playPause.isOn && Ticker.OnPause);
            scene.Play();
            Assert.False(Ticker.OnPause);

            scene.RunUntil(() => Ticker.PlayerLose);
            // After the loss, the toggle turns off, yet neither the toggle nor Play unpauses the
            // ticker.
            GameScene.Click(playPause);
            Assert.False(playPause.isOn);
            Assert.True(Ticker.OnPause);
            scene.Play();
            Assert.True(Ticker.OnPause);
        }

        [Fact]
        public void RetryAfterALossClearsTheBoardAndEndsPaused()
        {
            scene.OpenLevel(2);
            scene.Play();
            scene.RunUntil(() => Ticker.PlayerLose);

            GameScene.Click(scene.HudPart<Button>("Retry"));
            scene.Frame();
            Assert.Null(scene.HudText);
            Assert.Empty(Cubes);
            // GetComponentsInChildren includes the container's own Transform, so a single result
            // means no alert is left.
            Assert.Single(LevelPart("Alerts").GetComponentsInChildren<Transform>());
            Assert.True(scene.HudPart<Toggle>("PlayPause").isOn && Ticker.OnPause && !Ticker.PlayerLose);
        }

        [Theory]
        [InlineData(2, "Stopper")]
        [InlineData(3, "Conveyor")]
        public void RetryGivesTheTilesBackOnlyFromAPausedEmptyBoard(int pLevel, string pTag)
        {
            scene.OpenLevel(pLevel);
            scene.PlaceSolution(pLevel);
            scene.Play();
            // After nine ticks of play, the first Retry keeps the placed tile; only the second
            // Retry, from the board it left paused, returns the tile to the stock.
            RunTicks(9);
            GameScene.Click(scene.HudPart<Button>("Retry"));
            scene.Frame();
            Assert.Equal(pTag + " 0", scene.StockLabels);

            GameScene.Click(scene.HudPart<Button>("Retry"));
            scene.Frame();
            Assert.Equal(pTag + " 1", scene.StockLabels);
            Assert.Empty(LevelPart("Player").GetComponentsInChildren<Tile>());
        }

        [Fact]
        public void PausePopinPausesAndResumesOnlyWithCubesOnTheBoard()
        {
            scene.OpenLevel(1);
            GameObject popin = scene.Hud.transform.Find("Pause").gameObject;
            GameScene.Click(scene.HudPart<Button>("Menu"));
            Assert.True(popin.activeSelf);
            GameScene.Click(scene.HudPart<Button>("Pause", "Resume"));
            Assert.False(popin.activeSelf);
            Assert.True(Ticker.OnPause);

            scene.Play();
            // After nine ticks of play, Resume restarts the ticker, unlike the earlier Resume
            // before Play.
            RunTicks(9);
            GameScene.Click(scene.HudPart<Button>("Menu"));
            Assert.True(Ticker.OnPause);
            GameScene.Click(scene.HudPart<Button>("Pause", "Resume"));
            Assert.False(Ticker.OnPause);
        }
    }
}
