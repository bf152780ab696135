// The host's part, which the engine and the editor's scene would do: builds the scene in code, runs the
// frames in real time and presses the button that each typed word names.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

PlayerPrefs.path = Path.GetFullPath("PlayerPrefs.txt");
new Game().Run(Console.In, Console.Out);

/// <summary>The scene as the editor would hold it, and its buttons.</summary>
public class Game
{
    public readonly Engine engine = new Engine();
    public readonly CanvasMgr canvasMgr;
    public readonly GameMgr gameMgr;
    public readonly DataMgr dataMgr;
    public readonly ButtonMgr buttonMgr;

    public Game()
    {
        // DataMgr first, so its Start runs before CanvasMgr's, as the engine may run them.
        var manager = new GameObject { tag = "GameManager" };
        dataMgr = manager.AddComponent<DataMgr>();
        canvasMgr = manager.AddComponent<CanvasMgr>();
        gameMgr = manager.AddComponent<GameMgr>();

        gameMgr.canvas = new GameObject();
        canvasMgr.canvas_login = new GameObject();
        canvasMgr.canvas_home = new GameObject();
        canvasMgr.canvas_gameover = new GameObject();
        canvasMgr.bestscore_home = Label(canvasMgr.canvas_home);
        canvasMgr.bestscore_game = Label(gameMgr.canvas);
        canvasMgr.curscore_game = Label(gameMgr.canvas);
        canvasMgr.bestscore_gameover = Label(canvasMgr.canvas_gameover);
        canvasMgr.curscore_gameover = Label(canvasMgr.canvas_gameover);

        // The head starts at pos[3], the three segments below it, one step (0.2) apart.
        gameMgr.pos = new[] { -0.2f, -0.4f, -0.6f, 0f }.Select(y => Box(null, 0, 0, 0, y)).ToArray();

        // A segment's box is smaller than a step, so only segments on the same spot touch.
        var body = Box("Body", 0.1f, 0.1f, 0, 0);
        body.AddComponent<SnakeBody>();
        Label(body);
        gameMgr.body = engine.Prefab(body);
        // Food anywhere in x -2..2, y -1.3..2.5 overlaps some spot of the 0.2 grid.
        gameMgr.foolPrefab = engine.Prefab(Box("Food", 0.2f, 0.2f, 0, 0));

        // Walls just outside the area where food appears: a segment on x -2..2, y -1.4..2.4 is clear.
        Box("Wall", 1, 10, -2.6f, 0);
        Box("Wall", 1, 10, 2.6f, 0);
        Box("Wall", 10, 1, 0, -2);
        Box("Wall", 10, 1, 0, 3);

        buttonMgr = new GameObject().AddComponent<ButtonMgr>();
    }

    private static Text Label(GameObject parent)
    {
        var label = new GameObject();
        label.transform.parent = parent.transform;
        return label.AddComponent<Text>();
    }

    private static GameObject Box(string tag, float width, float height, float x, float y)
    {
        var box = new GameObject { tag = tag };
        box.transform.position = new Vector3(x, y, 0);
        if (width > 0) box.AddComponent<Collider2D>().size = new Vector3(width, height, 0);
        return box;
    }

    /// <summary>Presses the button a word names, if its canvas is shown; else says why not.</summary>
    public string Press(string word)
    {
        bool login = canvasMgr.canvas_login.activeSelf, home = canvasMgr.canvas_home.activeSelf;
        bool gameover = canvasMgr.canvas_gameover.activeSelf;
        Action button = word switch
        {
            "login" when login => buttonMgr.Login,
            "start" when home && !login => buttonMgr.GameStart,
            "up" => buttonMgr.Up,
            "down" => buttonMgr.Down,
            "left" => buttonMgr.Left,
            "right" => buttonMgr.Right,
            "home" when gameover => buttonMgr.BackHome,
            "again" when gameover => buttonMgr.PlayAgain,
            "exit" => buttonMgr.Exit,
            _ => null,
        };
        button?.Invoke();
        return button == null ? "no button '" + word + "' on this screen" : null;
    }

    /// <summary>The shown canvases, the five labels, the segments (head first) and the food.</summary>
    public string Screen()
    {
        var canvases = new[]
        {
            ("game", gameMgr.canvas), ("login", canvasMgr.canvas_login), ("home", canvasMgr.canvas_home),
            ("gameover", canvasMgr.canvas_gameover),
        };
        var labels = new[]
        {
            canvasMgr.bestscore_home, canvasMgr.bestscore_game, canvasMgr.curscore_game,
            canvasMgr.bestscore_gameover, canvasMgr.curscore_gameover,
        };
        return "[" + string.Join(" ", canvases.Where(c => c.Item2.activeSelf).Select(c => c.Item1)) + "] "
            + string.Join(" | ", labels.Select(l => l.text))
            + " | snake " + Positions("Body") + " | food " + Positions("Food");
    }

    private static string Positions(string tag) => string.Join(" ", GameObject.FindGameObjectsWithTag(tag)
        .Select(o => FormattableString.Invariant($"({o.transform.position.x:0.0},{o.transform.position.y:0.0})")));

    /// <summary>About fifty frames a second, until Application.Quit or the end of the input.</summary>
    public void Run(TextReader input, TextWriter output)
    {
        var line = Task.Run(input.ReadLine);
        var clock = Stopwatch.StartNew();
        string shown = null;
        while (!engine.quit)
        {
            engine.Frame((float)clock.Elapsed.TotalSeconds);
            clock.Restart();
            var screen = Screen();
            if (screen != shown) output.WriteLine(shown = screen);
            if (line.IsCompleted)
            {
                if (line.Result == null) return;
                var answer = Press(line.Result.Trim());
                if (answer != null) output.WriteLine(answer);
                line = Task.Run(input.ReadLine);
            }
            Thread.Sleep(20);
        }
    }
}
