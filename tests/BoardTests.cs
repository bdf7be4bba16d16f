/*
 * Plays the example's levels tick by tick and checks what each board piece does to the cubes. A
 * test opens a level and may place one piece from a stock button, or the level's whole solution.
 * It then presses play and advances a set number of ticks, or runs until a condition holds. Last,
 * it checks rounded cube positions and headings, counters, textures, colours and the HUD text.
 * Scene handling and the Cubes, LevelPart, RunTicks and Rounded helpers come from the inherited
 * SceneTest.
 */
using System.Linq;
using Com.BriroRex.Rush.Example;
using Com.BriroRex.Rush.Rush;
using UnityEngine;
using Xunit;

namespace Com.BriroRex.Rush.Tests
{
    /// <summary>
    /// What happens on the board once play is pressed, on the levels of the example's scene.
    /// </summary>
    public class BoardTests : SceneTest
    {
        [Fact]
        public void SpawnerPutsItsCubesOutOneEveryNbTickSpawnAndRetryRestoresTheCount()
        {
            scene.OpenLevel(1);
            Spawner spawner = LevelPart("Spawners").GetComponentInChildren<Spawner>();
            scene.Play();

            // Seven ticks leave the board empty and the eighth brings the first cube, so cubes
            // come on ticks 8 and 16, eight apart, and then the spawner has none left.
            RunTicks(7);
            Assert.Empty(Cubes);
            RunTicks(1);
            Cube cube = Assert.Single(Cubes);
            Assert.Equal("Red", cube.Material.name);
            Assert.Equal(new Vector3(1, 0, 0), Rounded(cube.VectDirecteur));
            RunTicks(8);
            Assert.Equal(2, Cubes.Length);
            Assert.Equal(0, spawner.NbCubeToSpawn);

            // Retry sets the count back to 2, the number of cubes the spawner had put out.
            GameScene.Click(scene.HudPart<UnityEngine.UI.Button>("Retry"));
            Assert.Equal(2, spawner.NbCubeToSpawn);
        }

        [Fact]
        public void SlowSpawnerWaitsTwiceNbTickSpawn()
        {
            scene.OpenLevel(3);
            scene.Play();
            // On level 3 the first cube comes on tick 16: there is none after 15 ticks and one
            // after the sixteenth.
            RunTicks(15);
            Assert.Empty(Cubes);
            RunTicks(1);
            Assert.Single(Cubes);
        }

        [Fact]
        public void CubeGrowsOnItsSpawnerRollsAndLandsFromAFallOnItsHeading()
        {
            scene.OpenLevel(1);
            scene.Play();
            RunTicks(9);
            Cube cube = Cubes[0];
            // At tick 9 the cube is still under half size; by tick 12 it stands at (0,2,0) at
            // nearly full size.
            Assert.True(cube.transform.localScale.x < 0.5f);
            RunTicks(3);
            Assert.Equal(new Vector3(0, 2, 0), Rounded(cube.transform.position));
            Assert.True(cube.transform.localScale.x > 0.9f);

            // Rolling one tile takes two ticks (12 to 14), dropping one level takes one (14 to
            // 15), and the next roll takes two more (15 to 17).
            RunTicks(2);
            Assert.Equal(new Vector3(1, 2, 0), Rounded(cube.transform.position));
            RunTicks(1);
            Assert.Equal(new Vector3(1, 1, 0), Rounded(cube.transform.position));
            RunTicks(2);
            Assert.Equal(new Vector3(2, 1, 0), Rounded(cube.transform.position));
        }

        [Fact]
        public void CubeFallingIntoTheVoidLosesAndShowsAnAlertAboveIt()
        {
            scene.OpenLevel(1);
            scene.Play();
            Assert.True(scene.RunUntil(() => Ticker.OnPause));

            Assert.Equal("YOU LOSE ...", scene.HudText);
            Assert.True(Ticker.PlayerLose);
            Cube cube = Cubes[0];
            Assert.True(cube.transform.position.y < 0);
            // Assert.Single with a filter needs exactly one Alert-tagged transform and returns it;
            // its x must match the fallen cube's to three decimals.
            Transform alert = Assert.Single(LevelPart("Alerts").GetComponentsInChildren<Transform>(), part => part.tag == "Alert");
            Assert.Equal(cube.transform.position.x, alert.position.x, 3);
            Assert.True(alert.position.y > cube.transform.position.y);
        }

        [Fact]
        public void TwoCubesMeetingLose()
        {
            scene.OpenLevel(2);
            scene.Play();
            Assert.True(scene.RunUntil(() => scene.HudText != null));

            Assert.Equal("YOU LOSE ...", scene.HudText);
            // The fall on level 1 leaves one Alert, but here there are two.
            Assert.Equal(2, LevelPart("Alerts").GetComponentsInChildren<Transform>().Count(part => part.tag == "Alert"));
        }

        [Fact]
        public void ArrowGivesTheCubeOnItItsForward()
        {
            scene.OpenLevel(1);
            // The arrow goes below (2,1,0), where the cube of level 1 stands at tick 17 in the
            // rolling test, so it already heads +z then and reaches (2,1,1) two ticks later.
            scene.Place(scene.StockButton(1, "Arrow", 0), new Vector3(2, 0, 0));
            scene.Play();
            RunTicks(17);

            Cube cube = Cubes[0];
            Assert.Equal(new Vector3(0, 0, 1), Rounded(cube.VectDirecteur));
            RunTicks(2);
            Assert.Equal(new Vector3(2, 1, 1), Rounded(cube.transform.position));
        }

        [Fact]
        public void ConveyorSlidesTheCubeOffItsLaneAndAWallTurnsItRight()
        {
            scene.OpenLevel(3);
            scene.PlaceSolution(3);
            scene.Play();
            // At tick 34 the cube is one tile along -z but still heads +x, so it was slid
            // sideways. By tick 37 it heads -z, which is a right turn from +x with y up.
            RunTicks(32);
            Cube cube = Cubes[0];
            Assert.Equal(new Vector3(9, 1, 0), Rounded(cube.transform.position));

            RunTicks(2);
            Assert.Equal(new Vector3(9, 1, -1), Rounded(cube.transform.position));
            Assert.Equal(new Vector3(1, 0, 0), Rounded(cube.VectDirecteur));
            RunTicks(3);
            Assert.Equal(new Vector3(0, 0, -1), Rounded(cube.VectDirecteur));
            RunTicks(5);
            Assert.Equal(new Vector3(9, 1, -2), Rounded(cube.transform.position));
        }

        [Fact]
        public void ConveyorDoesNotTakeACubeWithTheLevelDesignAhead()
        {
            scene.OpenLevel(3);
            scene.Place(scene.StockButton(3, "Conveyor", 180), new Vector3(10, 0, 0));
            Assert.Equal(new Vector3(10, 0.5f, 0), LevelPart("Player").GetComponentInChildren<Conveyor>().transform.position);
            scene.Play();
            RunTicks(36);

            // At tick 36 the cube is at (11,1,0), one tile past the conveyor at x 10, so it stayed
            // in its lane.
            Assert.Equal(new Vector3(11, 1, 0), Rounded(Cubes[0].transform.position));
        }

        [Fact]
        public void SplitterSendsCubesRightThenLeftAndShowsTheNextTurn()
        {
            scene.OpenLevel(1);
            scene.PlaceSolution(1);
            MeshRenderer splitter = LevelPart("Player").GetComponentsInChildren<Splitter>().Single().GetComponent<MeshRenderer>();
            scene.Play();

            RunTicks(21);
            Assert.Equal(new Vector3(1, 0, 0), Rounded(Cubes[0].VectDirecteur));
            // The texture names the next cube's way: Left after the first cube went +x, and Right
            // after the last one went -x.
            Assert.Equal("Left", splitter.materials[1].mainTexture.name);
            RunTicks(8);
            Assert.Equal(new Vector3(-1, 0, 0), Rounded(Cubes.Last().VectDirecteur));
            Assert.Equal("Right", splitter.materials[1].mainTexture.name);
        }

        [Fact]
        public void StopperHoldsEachCubeForOneWaitOnce()
        {
            scene.OpenLevel(2);
            scene.PlaceSolution(2);
            scene.Play();
            RunTicks(14);
            Cube blue = Cubes[1];
            // The second cube reaches (2,1,-1) by tick 14, is still there at tick 18, and has
            // rolled one tile along +z by tick 20.
            Assert.Equal(new Vector3(2, 1, -1), Rounded(blue.transform.position));

            RunTicks(4);
            Assert.Equal(new Vector3(2, 1, -1), Rounded(blue.transform.position));
            RunTicks(2);
            Assert.Equal(new Vector3(2, 1, 0), Rounded(blue.transform.position));
        }

        [Fact]
        public void TeleporterSendsTheCubeToItsArrivalAndSharesItsColour()
        {
            scene.OpenLevel(3);
            Teleporter[] teleporters = LevelPart("Tiles").GetComponentsInChildren<Teleporter>();
            scene.Play();
            RunTicks(26);

            Assert.Equal(new Vector3(8, 1, 0), Rounded(Cubes[0].transform.position));
            RunTicks(6);
            Assert.Equal(new Vector3(9, 1, 0), Rounded(Cubes[0].transform.position));
            Assert.All(teleporters, teleporter => Assert.Equal(new Color(0, 0.5f, 1), teleporter.GetComponentInChildren<ParticleSystem>().startColor));
        }

        [Fact]
        public void TargetTakesOnlyCubesOfItsMaterialAndRetryClearsItsCount()
        {
            scene.OpenLevel(2);
            scene.PlaceSolution(2);
            Target[] targets = LevelPart("Targets").GetComponentsInChildren<Target>();
            scene.Play();
            RunTicks(16);
            Assert.Equal(new Vector3(2, 1, 0), Rounded(Cubes[0].transform.position));
            // At tick 16 the first cube is at (2,1,0) and the second target has received nothing
            // yet.
            Assert.Equal(0, targets[1].NbCubeReceived);

            RunTicks(4);
            Assert.Equal(1, targets[0].NbCubeReceived);
            Assert.Equal(1, targets[1].NbCubeReceived);
            // Destroyed is the cube's own flag: a tick later the cubes are still listed, below
            // full scale.
            Assert.All(Cubes, cube => Assert.True(cube.Destroyed));
            RunTicks(1);
            Assert.All(Cubes, cube => Assert.True(cube.transform.localScale.x < 1));

            GameScene.Click(scene.HudPart<UnityEngine.UI.Button>("Retry"));
            Assert.All(targets, target => Assert.Equal(0, target.NbCubeReceived));
        }

        [Fact]
        public void LevelManagerWinsOnceWhenEveryCubeHasReachedATarget()
        {
            int wins = 0;
            LevelManager.OnWin += () => wins++;
            scene.OpenLevel(1);
            scene.PlaceSolution(1);
            scene.Play();
            Assert.True(scene.RunUntil(() => wins > 0));

            // At the win no cube is left and the targets have received 2 in all, the same 2 cubes
            // level 1 spawns in the first test.
            Assert.Empty(Cubes);
            Assert.Equal(2, LevelPart("Targets").GetComponentsInChildren<Target>().Sum(target => target.NbCubeReceived));
            // Three more ticks leave the count at 1, so the empty board does not raise the win
            // again.
            RunTicks(3);
            Assert.Equal(1, wins);
        }
    }
}
