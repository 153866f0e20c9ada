// Plays the Unity engine's part: builds in code the scene that Unity would load, and runs its frames in a terminal.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Sets up the objects the game's scripts expect to find in the loaded scene; Main and the tests
/// register Build as scene 0, so each load or restart runs it again.
/// </summary>
public static class MarketScene
{
    /// <summary>Builds what the scene holds, as its fields would be set in the editor, and returns the player.</summary>
    public static PlayerMovement Build()
    {
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.stock_value = new GameObject("StockValue").AddComponent<TMP_Text>();
        manager.dice_result = new GameObject("DiceResult").AddComponent<TMP_Text>();
        manager.fin_result = new GameObject("FinResult").AddComponent<TMP_Text>();
        manager.restartButton = new GameObject("RestartButton").AddComponent<Button>();
        // Only these six cube numbers carry an event. The walk test shows that landing on cell i
        // applies cube i + 1, so cube 36 sits on the last waypoint.
        manager.marketDatabase = new List<CubeEventData>
        {
            Cube(4, "Дивиденды", MarketAction.Profit, 5000),
            Cube(9, "Обвал рынка", MarketAction.Loss, 9000),
            Cube(15, "Удачное IPO", MarketAction.Profit, 8000),
            Cube(22, "Дефолт", MarketAction.Loss, 12000),
            Cube(28, "Бычий рынок", MarketAction.Profit, 10000),
            Cube(36, "Финиш", MarketAction.GameOver, 0),
        };

        var player = new GameObject("Player").AddComponent<PlayerMovement>();
        player.gameObject.AddComponent<Animator>();
        player.waypoints = new Transform[36];
        for (int i = 0; i < player.waypoints.Length; i++)
        {
            // Spreads the 36 waypoints evenly on a circle of radius 10, 10° apart, going from +Z
            // towards +X; for example, waypoint 9 sits at (10, 0, 0).
            float angle = i * 2 * MathF.PI / player.waypoints.Length;
            player.waypoints[i] = new GameObject($"Waypoint {i}").transform;
            player.waypoints[i].position = new Vector3(10 * MathF.Sin(angle), 0, 10 * MathF.Cos(angle));
        }
        player.transform.position = player.waypoints[0].position;
        player.moveSpeed = 20f;
        player.rotationSpeed = 10f;
        return player;
    }

    static CubeEventData Cube(int number, string name, MarketAction action, float amount) =>
        new CubeEventData { cubeNumber = number, eventName = name, action = action, amount = amount };
}

public static class Program
{
    public static void Main()
    {
        // Registering has to come first, since LoadScene runs whatever builder is stored under
        // build index 0.
        Engine.RegisterScene(0, () => MarketScene.Build());
        SceneManager.LoadScene(0);
        Console.WriteLine("Space: throw, R: restart, O: exchange, Q: quit");
        var clock = Stopwatch.StartNew();
        string shown = null;
        while (true)
        {
            // Space reaches the game through Input during the frame; R and O act on the manager at
            // once, before the frame runs.
            var keys = new List<KeyCode>();
            while (Console.KeyAvailable)
            {
                var key = Console.ReadKey(true).Key;
                // Read again for each key, because R can reload the scene and replace the manager
                // that later keys must reach.
                var manager = GameManager.Instance;
                if (key == ConsoleKey.Q || key == ConsoleKey.Escape) return;
                if (key == ConsoleKey.Spacebar) keys.Add(KeyCode.Space);
                // R counts only while the restart button is shown, which takes the place of a
                // click on it.
                if (key == ConsoleKey.R && manager.restartButton.gameObject.activeSelf) manager.RestartGame();
                if (key == ConsoleKey.O) manager.OpenCryptoSite();
            }
            // The real elapsed time becomes the frame's deltaTime, so movement and timed waits
            // follow the clock rather than the 16 ms sleep.
            Engine.Frame((float)clock.Elapsed.TotalSeconds, keys.ToArray());
            clock.Restart();
            var ui = GameManager.Instance;
            string screen = $"{ui.stock_value.text} | {ui.dice_result.text} | {ui.fin_result.text}";
            // Prints only when a text has changed; because shown starts as null, the first frame
            // always prints.
            if (screen != shown) Console.WriteLine(shown = screen);
            Thread.Sleep(16);
        }
    }
}
