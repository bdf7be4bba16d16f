using System;
using UnityEngine;

namespace Com.BriroRex.Rush.Example
{
    /// <summary>
    /// Plays the game on the stand-in: clicks the title card away, then opens each level from
    /// the menu, places its solution from the stock and plays it until the menu is back.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            GameScene scene = new GameScene();
            scene.Frame();
            Input.SetMouseButtonDown(0);
            scene.Frame();
            Console.WriteLine(scene.TitleCard == null ? "Title card: clicked away" : "Title card: still shown");

            for (int level = 1; level <= 3; level++)
            {
                scene.OpenLevel(level);
                Console.WriteLine($"Level {level}: stock {scene.StockLabels}");
                scene.PlaceSolution(level);
                Console.WriteLine($"Level {level}: solution placed, stock {scene.StockLabels}");
                scene.Play();
                scene.RunUntil(() => scene.HudText != null);
                string text = scene.HudText;
                Console.WriteLine($"Level {level}: the HUD shows \"{text}\"");
                if (text != "YOU WIN !" || !scene.RunUntil(() => scene.Menu.activeSelf))
                {
                    Console.WriteLine($"Level {level}: not won");
                    return 1;
                }
                Console.WriteLine($"Level {level}: won, back to the menu");
            }
            return 0;
        }
    }
}
