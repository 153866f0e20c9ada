/*
 * Checks the game's scripts frame by frame against the engine in the stubs folder. xUnit builds a
 * new instance for each test, so every test starts from a freshly loaded market scene that has had
 * one 20 ms frame. Tests drive frames with Run and read results from the manager's texts and
 * colours, the player's fields and the animator's parameters. Dice parses and checks the dice
 * text, Cube looks up the database, and AssertGameOver checks the end screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one after another in this one class.
public class GameTests
{
    PlayerMovement player;
    GameManager Game => GameManager.Instance;
    Animator Anim => player.GetComponent<Animator>();

    public GameTests()
    {
        // The builder assigns player on every load, so after a restart the field points at the new
        // player.
        Engine.RegisterScene(0, () => player = MarketScene.Build());
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // This first frame runs every Start method, so the start screen is in place before a test
        // begins.
        Engine.Frame(0.02f);
    }

    /// <summary>
    /// Keys go down only in the first 20 ms frame, and idle frames follow until about the given
    /// time has passed; for example, Run(1f) runs about 50 frames.
    /// </summary>
    void Run(float seconds, params KeyCode[] keys)
    {
        Engine.Frame(0.02f, keys);
        for (float t = 0.02f; t < seconds; t += 0.02f) Engine.Frame(0.02f);
    }

    int Dice()
    {
        // Fails unless the text names two dice from 1 to 6 and a sum that adds up; for example,
        // "Выпало: 3 + 4 = 7" returns 7.
        var match = Regex.Match(Game.dice_result.text, @"^Выпало: ([1-6]) \+ ([1-6]) = (\d+)$");
        Assert.True(match.Success, Game.dice_result.text);
        int sum = int.Parse(match.Groups[3].Value);
        Assert.Equal(int.Parse(match.Groups[1].Value) + int.Parse(match.Groups[2].Value), sum);
        return sum;
    }

    /// <summary>
    /// Find returns the first entry with that action: in the built scene, Profit gives cube 4
    /// (5000), Loss gives cube 9 (9000) and GameOver gives cube 36.
    /// </summary>
    CubeEventData Cube(MarketAction action) => Game.marketDatabase.Find(c => c.action == action);

    [Fact]
    public void StartScreen()
    {
        Assert.Equal("Активы: 10000$", Game.stock_value.text);
        Assert.Equal(Color.white, Game.stock_value.color);
        Assert.Equal("Бросьте кубики (Пробел)", Game.dice_result.text);
        Assert.Equal("", Game.fin_result.text);
        Assert.False(Game.restartButton.gameObject.activeSelf);
    }

    [Fact]
    public void SpaceThrowsTheDiceAfterTheAnimation()
    {
        Run(2.4f, KeyCode.Space);
        Assert.True(Anim.GetBool("doThrow"));
        // After 2.4 s the throw animation is still running and the prompt is unchanged; the result
        // must appear by 2.6 s.
        Assert.Equal("Бросьте кубики (Пробел)", Game.dice_result.text);
        Run(0.2f);
        Dice();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(35)]
    public void PlayerWalksTheThrowAroundTheRing(int start)
    {
        // Starting at 35 checks the wrap past the last waypoint; for example, a throw of 7 gives
        // cell (35 + 7) % 36 = 6.
        player.currentCellIndex = start;
        player.transform.position = player.waypoints[start].position;
        // Every cube pays its own number, so the assets tell which cube the player landed on.
        Game.marketDatabase = Enumerable.Range(1, 36).Select(n => new CubeEventData
            { cubeNumber = n, eventName = "Ход", action = MarketAction.Profit, amount = n }).ToList();
        Run(4.1f, KeyCode.Space);
        int cell = (start + Dice()) % 36;
        Assert.True(Anim.GetBool("isWalking"));
        // Space pressed mid-walk must not add a second throw, so the player must still end on the
        // first throw's cell.
        Run(6f, KeyCode.Space);
        Assert.False(Anim.GetBool("isWalking"));
        Assert.Equal(cell, player.currentCellIndex);
        Assert.Equal(player.waypoints[cell].position, player.transform.position);
        // Cell i applies cube i + 1, which pays i + 1; for example, cell 6 gives 10007.
        Assert.Equal(10000 + cell + 1, player.stockValue);
    }

    [Fact]
    public void LandingOnACubeAppliesItsMarketEvent()
    {
        var profit = Cube(MarketAction.Profit);
        Game.HandleEventForCube(profit.cubeNumber, player);
        Assert.Equal(10000 + profit.amount, player.stockValue);
        Assert.Equal($"{profit.eventName}: + {profit.amount}$", Game.fin_result.text);
        Assert.Equal($"Активы: {10000 + profit.amount}$", Game.stock_value.text);

        var loss = Cube(MarketAction.Loss);
        // With 8999 in assets, the 9000 loss leaves -1: the assets text turns red, yet the game
        // goes on.
        player.stockValue = loss.amount - 1;
        Game.HandleEventForCube(loss.cubeNumber, player);
        Assert.Equal(-1, player.stockValue);
        Assert.Equal($"{loss.eventName}: - {loss.amount}$", Game.fin_result.text);
        Assert.Equal(Color.red, Game.stock_value.color);

        // Cube 2 has no entry, so nothing changes.
        Game.HandleEventForCube(2, player);
        Assert.Equal(-1, player.stockValue);
    }

    void AssertGameOver(string text, bool won)
    {
        Assert.StartsWith(text, Game.fin_result.text);
        Assert.Equal(won ? Color.green : Color.red, Game.fin_result.color);
        Assert.True(Anim.GetBool(won ? "doWin" : "doLose"));
        Assert.True(Game.restartButton.gameObject.activeSelf);
        Run(1f, KeyCode.Space);
        Assert.False(Anim.GetBool("doThrow"));
    }

    [Theory]
    [InlineData(MarketAction.Profit, 30000f, "Успех! Вы утроили капитал: 30000$", true)]
    [InlineData(MarketAction.Loss, -20000f, "Банкротство! Ваш долг: -20000$", false)]
    public void CapitalAtTheLimitEndsTheGame(MarketAction action, float limit, string text, bool won)
    {
        var cube = Cube(action);
        // The start value lets one event land exactly on the limit: 30000 − 5000 = 25000 rises to
        // 30000, and −20000 + 9000 = −11000 falls to −20000.
        player.stockValue = limit + (won ? -cube.amount : cube.amount);
        Game.HandleEventForCube(cube.cubeNumber, player);
        AssertGameOver(text, won);
    }

    [Theory]
    [InlineData(10001f, "Успех! Вы заработали 10001$", true)]
    [InlineData(10000f, "Провал! Итоговый капитал 10000$", false)]
    public void FinishCubeEndsTheGame(float assets, string text, bool won)
    {
        player.stockValue = assets;
        Game.HandleEventForCube(Cube(MarketAction.GameOver).cubeNumber, player);
        AssertGameOver(text, won);
    }

    [Fact]
    public void RestartReloadsTheScene()
    {
        var old = Game;
        Game.HandleEventForCube(Cube(MarketAction.GameOver).cubeNumber, player);
        player.currentCellIndex = 7;
        Game.RestartGame();
        // This frame runs Start on the rebuilt objects.
        Engine.Frame(0.02f);
        Assert.NotSame(old, Game);
        Assert.Equal(0, player.currentCellIndex);
        Assert.Equal(10000f, player.stockValue);
        StartScreen();
    }

    [Fact]
    public void OpenCryptoSiteOpensTheExchange()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Game.OpenCryptoSite();
        // Restores real console output for the tests that follow.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Equal("https://free-rates.ru", output.ToString().Trim());
    }
}
