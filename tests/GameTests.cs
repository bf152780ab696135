/*
 * Drives the example's Game through its buttons and the stub engine's Frame, with no real time
 * passing. The constructor builds a Game and runs one frame, so the scripts' Awake and Start have
 * run before a test presses anything. The helpers step frames, wait for a condition or for the
 * head to move one grid step, and set up a started game or a finished one. The assertions read the
 * canvases' flags, the labels' text, the tagged objects in the current scene and the saved best
 * score.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each test builds the example's scene, keeps PlayerPrefs in a file of its own and steps 0.02 s frames.</summary>
public class GameTests : IDisposable
{
    private Game game;

    public GameTests()
    {
        // PlayerPrefs.path is static, so every test points it at a fresh random temp file; a best
        // score saved by one test cannot reach another test or the example's PlayerPrefs.txt.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Build();
    }

    private void Build()
    {
        game = new Game();
        // The stub engine runs Awake and Start only inside a Frame, so without this frame the
        // managers would not be set up yet.
        Run(0.02f);
    }

    /// <summary>
    /// File.Delete does nothing when the file is missing, so tests that never save a score also
    /// clean up without error.
    /// </summary>
    public void Dispose() => File.Delete(PlayerPrefs.path);

    private static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    /// <summary>
    /// This is the position of the object that carries GameMgr, which the tests treat as the
    /// snake's head.
    /// </summary>
    private Vector3 Head => game.gameMgr.transform.position;

    private void Run(float seconds)
    {
        // This runs Math.Round(seconds / 0.02) frames: Run(0.02f) steps one frame, Run(0.5f) steps
        // 25, Run(1) steps 50.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) game.engine.Frame(0.02f);
    }

    private void RunUntil(Func<bool> done)
    {
        // The loop stops after at most 1000 frames, which is 20 simulated seconds, and the assert
        // then fails if the condition still does not hold.
        for (int i = 0; i < 1000 && !done(); i++) game.engine.Frame(0.02f);
        Assert.True(done());
    }

    private void Step()
    {
        var head = Head;
        // Vector3 compares all three fields by value, so this returns on the first frame in which
        // the head has moved.
        RunUntil(() => !Head.Equals(head));
    }

    /// <summary>Logs in and starts a game, with the food out of the snake's way.</summary>
    private void StartGame()
    {
        Assert.Null(game.Press("login"));
        Assert.Null(game.Press("start"));
        Tagged("Food")[0].transform.position = new Vector3(1.9f, -1.2f, 0);
    }

    private void RunIntoWall()
    {
        StartGame();
        // From 9 points the step time is 0.3 s, as StepTimeFallsAtFiveAndTen shows for 5 to 9
        // points, so the snake reaches a wall sooner. The score of 9 is also what the wall test
        // expects as the saved best score.
        game.canvasMgr.AddScore(9);
        RunUntil(() => game.canvasMgr.canvas_gameover.activeSelf);
    }

    [Fact]
    public void StartUpShowsTheSavedBestScore()
    {
        PlayerPrefs.SetInt("bestscore", 7);
        // The new Game's Engine replaces Engine.current. The first scene is dropped and Start runs
        // again, this time reading the 7 that was just saved.
        Build();
        Assert.Equal("最高分：7", game.canvasMgr.bestscore_home.text);
        Assert.Equal("最高分：7", game.canvasMgr.bestscore_game.text);
        Assert.Equal("历史最高分：7", game.canvasMgr.bestscore_gameover.text);
        Assert.True(game.canvasMgr.canvas_login.activeSelf && game.canvasMgr.canvas_home.activeSelf);
        Assert.False(game.canvasMgr.canvas_gameover.activeSelf);
    }

    [Fact]
    public void LoginHidesTheLoginCanvas()
    {
        game.Press("login");
        Assert.False(game.canvasMgr.canvas_login.activeSelf);
    }

    [Fact]
    public void StartMakesASnakeThatWaitsThenMovesUp()
    {
        StartGame();
        Assert.False(game.canvasMgr.canvas_home.activeSelf);
        Assert.Equal("得分：0", game.canvasMgr.curscore_game.text);
        Assert.Equal(3, Tagged("Body").Length);
        Assert.Single(Tagged("Food"));
        Run(0.5f);
        // The head is still at 0 after 0.5 s. After 1.1 s it has taken exactly one 0.2 step up,
        // and the three segments follow one step apart.
        Assert.Equal(0, Head.y, 3);
        Run(0.6f);
        Assert.Equal(0.2f, Head.y, 3);
        Assert.Equal(new[] { 0, -0.2, -0.4 }, Tagged("Body").Select(b => Math.Round(b.transform.position.y, 3)));
    }

    [Fact]
    public void LeftTurnsTheSnakeAndReversalsAreIgnored()
    {
        StartGame();
        RunUntil(() => game.dataMgr.isgame);
        game.Press("down");
        Step();
        Assert.Equal(0.2f, Head.y, 3);
        game.Press("left");
        Step();
        game.Press("right");
        // Down was pressed while heading up and was ignored, so the head went up to y 0.2. Left
        // then moved it to x -0.2, and right, which points back, is ignored here as well, giving
        // -0.4.
        Step();
        Assert.Equal(-0.4f, Head.x, 3);
        Assert.Equal(0.2f, Head.y, 3);
        // Down, then right before the next step: right is still the way back, and is ignored.
        game.Press("down");
        Run(0.02f);
        game.Press("right");
        Step();
        Assert.Equal(-0.4f, Head.x, 3);
        Assert.Equal(0f, Head.y, 3);
    }

    [Fact]
    public void AGameAfterOneThatEndedGoingDownStartsGoingUp()
    {
        StartGame();
        // Before and after the new game's first step, down is the way back and is ignored.
        foreach (var y in new[] { 0f, 0.2f })
        {
            RunUntil(() => game.dataMgr.isgame);
            game.Press("left");
            Step();
            game.Press("down");
            RunUntil(() => game.canvasMgr.canvas_gameover.activeSelf);
            game.Press("again");
            RunUntil(() => game.dataMgr.isgame);
            if (y > 0) Step();
            // One frame between the presses lets left be taken. Down is then dropped, so the only
            // change after the step is x -0.2, and y stays where the new snake's head was.
            game.Press("left");
            Run(0.02f);
            game.Press("down");
            Step();
            Assert.Equal(-0.2f, Head.x, 3);
            Assert.Equal(y, Head.y, 3);
        }
    }

    [Fact]
    public void FoodOnThePathIsEaten()
    {
        StartGame();
        Tagged("Food")[0].transform.position = new Vector3(0, 0.2f, 0);
        // The food sits on the head's first step up. Eating it adds a fourth segment, raises both
        // labels to 1 and moves the single food somewhere off that spot.
        RunUntil(() => Tagged("Body").Length == 4);
        Assert.Equal("得分：1", game.canvasMgr.curscore_game.text);
        Assert.Equal("最高分：1", game.canvasMgr.bestscore_home.text);
        Assert.Single(Tagged("Food"));
        Assert.NotEqual(0.2f, Tagged("Food")[0].transform.position.y);
    }

    [Fact]
    public void StepTimeFallsAtFiveAndTen()
    {
        StartGame();
        // The score rises from 0 to 4, then 5, then 10. At 4 the step time is still 0.5 s, at 5 it
        // falls to 0.3 s and at 10 it falls to 0.1 s.
        game.canvasMgr.AddScore(4);
        Assert.Equal(0.5f, game.gameMgr.timerGap);
        game.canvasMgr.AddScore(1);
        Assert.Equal(0.3f, game.gameMgr.timerGap);
        game.canvasMgr.AddScore(5);
        Assert.Equal(0.1f, game.gameMgr.timerGap);
    }

    [Fact]
    public void RunningIntoAWallEndsTheGameAndSavesTheBestScore()
    {
        RunIntoWall();
        var head = Head;
        // For 50 frames after game over, the head does not move at all.
        Run(1);
        Assert.Equal(head, Head);
        Assert.Equal(9, PlayerPrefs.GetInt("bestscore"));
    }

    [Fact]
    public void RunningIntoItsOwnBodyEndsTheGame()
    {
        StartGame();
        RunUntil(() => game.dataMgr.isgame);
        // Three foods make six segments. Three steps up and a turn left, down and right then bring
        // the head back onto its own body.
        for (int i = 0; i < 3; i++) game.gameMgr.EatFood();
        Step();
        Step();
        Step();
        foreach (var turn in new[] { "left", "down", "right" })
        {
            game.Press(turn);
            Step();
        }
        Step();
        // Frame checks triggers before Update, so an overlap made by the last step's Update is
        // only seen in the next frame.
        Run(0.02f);
        Assert.True(game.canvasMgr.canvas_gameover.activeSelf);
    }

    [Fact]
    public void BackHomeClearsTheBoard()
    {
        RunIntoWall();
        Assert.Null(game.Press("home"));
        // Objects passed to Destroy leave the scene only at the end of a Frame, so one frame must
        // run before the board reads as empty.
        Run(0.02f);
        Assert.Empty(Tagged("Body"));
        Assert.Empty(Tagged("Food"));
        Assert.True(game.canvasMgr.canvas_home.activeSelf);
        Assert.False(game.canvasMgr.canvas_gameover.activeSelf);
    }

    [Fact]
    public void PlayAgainStartsAFreshSnakeAfterADelay()
    {
        RunIntoWall();
        Assert.Null(game.Press("again"));
        // The second press during the delay is not checked by itself. The asserts below still find
        // a single fresh snake of three segments.
        game.Press("again");
        Run(0.2f);
        Assert.True(game.canvasMgr.canvas_gameover.activeSelf);
        // The game-over canvas is still shown after 0.2 s and is gone by 0.3 s.
        Run(0.1f);
        Assert.False(game.canvasMgr.canvas_gameover.activeSelf);
        Assert.Equal(3, Tagged("Body").Length);
        Assert.Equal("得分：0", game.canvasMgr.curscore_game.text);
        Assert.Equal(0.5f, game.gameMgr.timerGap);
    }

    [Fact]
    public void ExitEndsTheLoop()
    {
        // Game.Run reads "exit", Application.Quit sets the engine's quit flag and the loop ends
        // before "login" is read, so the login canvas stays shown.
        game.Run(new StringReader("exit\nlogin\n"), TextWriter.Null);
        Assert.True(game.canvasMgr.canvas_login.activeSelf);
    }

    [Fact]
    public void HiddenAndUnknownButtonsCannotBePressed()
    {
        // At start the login canvas is shown, so "start" is refused. "again" needs the game-over
        // canvas, and "jump" names no button.
        Assert.NotNull(game.Press("start"));
        Assert.NotNull(game.Press("again"));
        Assert.NotNull(game.Press("jump"));
        Assert.True(game.canvasMgr.canvas_home.activeSelf);
    }
}
