/*
 * Checks the tick loop and a full win on the example scene: ticks arrive only after Play and after
 * a whole interval, and placing level 1's solution shows the win text, then brings the menu back
 * about two seconds later.
 */
using Com.BriroRex.Rush.Example;
using UnityEngine;
using Xunit;

namespace Com.BriroRex.Rush.Tests
{
    public class GameTests : SceneTest
    {
        [Fact]
        public void TickerTicksAfterItsIntervalOnlyWhilePlaying()
        {
            int ticks = 0;
            float lastRatio = 0;
            Ticker.OnTick += () => ticks++;
            Ticker.OnEachFrame += pRatio => lastRatio = pRatio;
            scene.OpenLevel(1);

            scene.RunUntil(() => false, 20);
            Assert.Equal(0, ticks);

            scene.Play();
            scene.RunUntil(() => ticks > 0, 12);
            Assert.Equal(0, ticks);
            // After 12 playing frames, the per-frame ratio is the elapsed share of one tick
            // interval and is still below one, so the thirteenth frame brings the first tick.
            Assert.Equal(12 * GameScene.FRAME_DURATION / GameScene.TICK_DURATION, lastRatio, 3);
            scene.Frame();
            Assert.Equal(1, ticks);
        }

        [Fact]
        public void LevelIsWonWithItsSolutionAndTheMenuIsBackTwoSecondsLater()
        {
            scene.OpenLevel(1);
            scene.PlaceSolution(1);
            scene.Play();
            Assert.True(scene.RunUntil(() => scene.HudText != null));
            Assert.Equal("YOU WIN !", scene.HudText);
            float shown = Time.time;

            Assert.True(scene.RunUntil(() => scene.Menu.activeSelf));
            Assert.Equal(2, Time.time - shown, 1);
        }
    }
}
