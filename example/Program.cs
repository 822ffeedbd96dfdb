// Does Unity's part for the game: builds the menu (build index 0) and the match (1) in code as the
// engine would load them, runs one 0.1 s frame per line of input and prints what a player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // The scene's values: players face each other on the x axis, goals behind them.
    // A body of radius 1.5 is 3 across two players, so a dash (6 a frame) cannot pass through the rival.
    public const float PlayerX = 5f, BodyRadius = 1.5f, GoalX = 12f, GoalRadius = 2f, WaveRange = 6f, WaveForce = 300f;

    public static MainMenuManager Menu;
    static Dictionary<string, Action> buttons = new();
    public static Controls P1, P2;
    public static Goal_Script Ball;
    public static ScoresDisplay Board;
    static Text redScore, greenScore;

    public static void Main()
    {
        Open();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
            Console.WriteLine(Frame(line));
    }

    public static void Open()
    {
        if (SceneManager.scenes.Count == 0)
            SceneManager.scenes.AddRange(new Action[] { BuildMenu, BuildMatch });
        SceneManager.LoadScene(0);
    }

    // A line holds the names held in the frame, `Name` at 1 and `Name=v` an axis at v, or
    // `click Method` for a menu button.
    public static string Frame(string line)
    {
        var held = new Dictionary<string, float>();
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool click = words.Length == 2 && words[0] == "click";
        if (!click)
            foreach (var pair in words.Select(w => w.Split('=')))
                held[pair[0]] = pair.Length > 1 ? float.Parse(pair[1], CultureInfo.InvariantCulture) : 1f;
        Engine.Frame(0.1f, held);
        // The button is pressed after the frame's scripts, so a scene it loads comes at the frame's end.
        if (click)
            buttons.GetValueOrDefault(words[1])?.Invoke();
        if (Menu != null)
            return "menu: " + string.Join(", ", new[] { Menu.Title, Menu.Credits }.Where(o => o.active).Select(o => o.name));
        return $"{Show(Board.player1)} | {Show(Board.player2)} | ball {(Vector2)Ball.transform.position} | red {redScore.text} green {greenScore.text}";
    }

    static string Show(PlayerIcons icons) =>
        $"{icons.control.name} {(Vector2)icons.control.transform.position} {icons.control.GetComponent<Animator>().state} lives {icons.control.PlayerLife}"
        + (icons.Shield.gameObject.active ? " [shield]" : "") + (icons.Ulti.gameObject.active ? " [ultimate]" : "");

    static void BuildMenu()
    {
        Menu = new GameObject("MainMenu").AddComponent<MainMenuManager>();
        Menu.MainTheme = Sound("MainTheme");
        Menu.Title = new GameObject("Title");
        Menu.Credits = new GameObject("Credits");
        Menu.Credits.SetActive(false);
        buttons = new() { ["Toggle"] = Menu.Toggle, ["LoadGame"] = Menu.LoadGame, ["QuitGame"] = Menu.QuitGame };
    }

    static void BuildMatch()
    {
        Menu = null;
        buttons = new();
        var ball = new GameObject("Ball");
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<CircleCollider2D>();
        Ball = ball.AddComponent<Goal_Script>();
        Ball.Goal = Sound("GoalSound");
        Ball.goalParticles = Particles("GoalParticles");
        P1 = Player("P1", "Player_Team_Red", -PlayerX, Controls.UltimatePool.thunder, ball);
        P2 = Player("P2", "Player_Team_Green", PlayerX, Controls.UltimatePool.earthQuake, ball);
        Ball.Players = new List<GameObject> { P1.gameObject, P2.gameObject };
        Goal("Goal_Red", -GoalX);
        Goal("Goal_Green", GoalX);
        Board = new GameObject("Scores").AddComponent<ScoresDisplay>();
        Board.Goalscript = Ball;
        Board.Music = Sound("Music");
        Board.PlayerRedScoreDisplay = redScore = new GameObject("RedScore").AddComponent<Text>();
        redScore.text = "0";
        Board.PlayerGreenScoreDisplay = greenScore = new GameObject("GreenScore").AddComponent<Text>();
        greenScore.text = "0";
        Board.player1 = Icons(P1);
        Board.player2 = Icons(P2);
    }

    public static Controls Player(string name, string tag, float x, Controls.UltimatePool ultimate, GameObject ball)
    {
        var player = new GameObject(name) { tag = tag, layer = Controls.LAYERPLAYER };
        player.transform.position = new Vector3(x, 0, 0);
        player.AddComponent<Rigidbody2D>();
        // The first circle is the ultimate's reach, which Controls sizes; the second is the body.
        player.AddComponent<CircleCollider2D>().isTrigger = true;
        player.AddComponent<CircleCollider2D>().radius = BodyRadius;
        player.AddComponent<Animator>();
        var controls = player.AddComponent<Controls>();
        // The input names default to P1's, as set on each player in the inspector.
        foreach (var field in typeof(Controls).GetFields().Where(f => f.DeclaringType == typeof(Controls) && f.FieldType == typeof(string)))
            field.SetValue(controls, ((string)field.GetValue(controls)).Replace("_P1", "_" + name));
        controls.cri = Sound("Shout_" + name);
        controls.ShockParticles = Particles("Shock");
        controls.ultimates = ultimate;
        controls.TheWave = player.AddComponent<Wave>();
        controls.TheWave.Ball = ball;
        controls.TheWave.Range = WaveRange;
        controls.TheWave.Force = WaveForce;
        return controls;
    }

    static void Goal(string tag, float x)
    {
        var goal = new GameObject(tag) { tag = tag };
        goal.transform.position = new Vector3(x, 0, 0);
        goal.AddComponent<CircleCollider2D>().radius = GoalRadius;
    }

    static PlayerIcons Icons(Controls control) =>
        new PlayerIcons { control = control, Shield = Icon(control.name + "Shield"), Ulti = Icon(control.name + "Ultimate") };

    static Image Icon(string name)
    {
        var icon = new GameObject(name);
        icon.SetActive(false);
        return icon.AddComponent<Image>();
    }

    static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    static GameObject Particles(string name)
    {
        var particles = new GameObject(name);
        particles.AddComponent<ParticleSystem>();
        return particles;
    }
}
