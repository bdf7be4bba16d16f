using System;
using Com.BriroRex.Rush.Example;
using UnityEngine;
using Xunit;

// The scripts share static state (the Ticker, the events): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.BriroRex.Rush.Tests
{
    /// <summary>
    /// Each test starts from an unloaded scene and a fresh run of the game, paused and not lost,
    /// on the example's scene.
    /// </summary>
    public abstract class SceneTest
    {
        protected readonly GameScene scene;

        protected SceneTest()
        {
            Host.UnloadScene();
            Ticker.OnPause = true;
            Ticker.PlayerLose = false;
            Input.SetAxis("Horizontal", 0);
            scene = new GameScene();
            scene.Frame();
        }

        protected Cube[] Cubes => LevelPart("Cubes").GetComponentsInChildren<Cube>();

        /// <summary>
        /// A container of the open level.
        /// </summary>
        protected Transform LevelPart(string pName)
        {
            return scene.Hud.transform.parent.Find(pName);
        }

        /// <summary>
        /// Runs frames until that many ticks have passed.
        /// </summary>
        protected void RunTicks(int pCount)
        {
            int ticks = 0;
            Action count = () => ticks++;
            Ticker.OnTick += count;
            Assert.True(scene.RunUntil(() => ticks >= pCount));
            Ticker.OnTick -= count;
        }

        /// <summary>
        /// A position rounded to the tenth, to compare with a grid cell.
        /// </summary>
        protected static Vector3 Rounded(Vector3 pPosition)
        {
            return new Vector3(MathF.Round(pPosition.x, 1), MathF.Round(pPosition.y, 1), MathF.Round(pPosition.z, 1));
        }
    }
}
