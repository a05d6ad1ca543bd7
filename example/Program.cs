// The host's part: builds the scene an editor would hold and plays one session with scripted input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The scene from the most recent Build, looked up by object name in Main, Pieces, Spike and
    /// Show; each Build replaces it, the tests' builds included.
    /// </summary>
    static Dictionary<string, GameObject> s;

    public static void Main()
    {
        // exitGame raises quitting, as the tests check, and this handler turns that into the end
        // of the process; the stub's Application.Quit only raises the event, so without this
        // handler Main would simply return.
        Application.quitting += () =>
        {
            Console.WriteLine("Exit clicked: Application.quitting, the program ends.");
            Environment.Exit(0);
        };
        // Answers the high-score requests of the scene built on the next line, whose URL names the
        // same port 8765.
        using var server = new HighscoreServer(8765);
        Build("http://127.0.0.1:8765/");
        // Taken only after Build, which has already played the scene's first frame.
        var game = GameStateManager.Instance;
        Show("Scene loaded");
        game.startGame();
        Show("Start clicked");
        // 0.7 s is 42 frames, each with the Horizontal axis at 1 and Space held.
        Play(0.7f, 1, KeyCode.Space);
        Show("Right and Space held for 0.7 s");
        Play(2.3f, 1);
        Show("Right held for 2.3 s more");
        // Frames never detect contacts, so a landing is sent by hand to the player's scripts.
        Hit(s["Player"], s["Ground1"]);
        Play(0.2f, 1, KeyCode.Space);
        Show("Landed on Ground1, Space held for 0.2 s: thrust again");
        // Plays whole seconds until all three hold: at least three spawned clones sit under Env,
        // at least one Env piece has been switched off, and an active Spike clone exists for the
        // hit below.
        while (Pieces().Count(p => p.name.EndsWith("(Clone)")) < 3 || Pieces().All(p => p.activeSelf) || Spike() == null)
        {
            Play(1, 1);
        }
        Show("The run goes on");
        Play(1 / 60f, 1, KeyCode.Escape);
        Show("Escape pressed");
        // A frame with no key releases Escape; without it the next press would not count, since
        // GetKeyDown only fires when the key was not held on the frame before.
        Play(1 / 60f, 1);
        Play(1 / 60f, 1, KeyCode.Escape);
        Show("Escape pressed again");
        Hit(s["Player"], Spike());
        Show("The player hits a spawned Spike");
        void Submit(string name)
        {
            s["PlayerName"].GetComponent<Text>().text = name;
            game.buttonaction_highscorescreen();
            Show($"Name '{name}', Submit clicked");
        }
        // The tests expect the first two names to leave the submit screen up and only the third to
        // be accepted.
        Submit("");
        Submit("Anna<3");
        Submit("Anna");
        game.buttonaction_restart();
        Show("Restart clicked");
        // Plays single frames with no input until the Scroller, and with it the kill wall at local
        // x 0, reaches the restarted player's x.
        while (s["Scroller"].transform.position.x < s["Player"].transform.position.x)
        {
            Play(1 / 60f);
        }
        Hit(s["KillWall"], s["Player"]);
        Show("The kill wall catches the player");
        Submit("Ben");
        // Raises Application.quitting, so the handler registered at the top ends the program here.
        game.exitGame();
    }

    // Builds the scene anew as an editor would hold it and plays its first frame; returns its objects by name.
    public static Dictionary<string, GameObject> Build(string highscoreserver)
    {
        // Destroys every object of the previous scene and drops its coroutines; Time.time and
        // Input keep their values.
        Engine.NewScene();
        var scene = new Dictionary<string, GameObject>();
        // Registers each object under its name, a later one with the same name replacing it in the
        // map; the position is set after the parent, so x and y are world coordinates.
        GameObject Make(string name, GameObject parent = null, string tag = "Untagged", float x = 0, float y = 0)
        {
            var g = new GameObject(name) { tag = tag };
            g.transform.parent = parent?.transform;
            g.transform.position = new Vector3(x, y);
            return scene[name] = g;
        }
        // Env pieces and templates alike lie at y -3 with a collider and ObjectAutoClean.
        GameObject Piece(string name, GameObject parent, string tag, float x)
        {
            var g = Make(name, parent, tag, x, -3);
            g.AddComponent<Collider2D>();
            g.AddComponent<ObjectAutoClean>();
            return g;
        }

        var managers = Make("Managers");
        var player = Make("Player", tag: "Player", x: 6, y: -1.5f);
        var body = player.AddComponent<Rigidbody2D>();
        // The player starts Static; the tests expect startGame to make it Dynamic.
        body.bodyType = RigidbodyType2D.Static;
        player.AddComponent<Collider2D>();
        Set(player.AddComponent<PlayerController>(), "rb", body, "rend", player.AddComponent<SpriteRenderer>(),
            "playergfxopt", new[] { new Sprite { name = "rolling" }, new Sprite { name = "spinning" } }, "jumpforce", 20f);

        var scroller = Make("Scroller");
        Set(scroller.AddComponent<SidescrollController>(), "scrollspeed", 5f);
        var killwall = Make("KillWall", scroller);
        killwall.AddComponent<Collider2D>();
        killwall.AddComponent<GameOverObject>();
        var cam = Make("Camera", scroller);
        cam.AddComponent<Camera>();
        Set(cam.AddComponent<followpla>(), "playerRigidbody", body);

        var env = Make("Env");
        // Ground0 to Ground3 at x 0, 10, 20 and 30; ObjectTracker gets this list as its children.
        var grounds = Enumerable.Range(0, 4).Select(i => Piece("Ground" + i, env, "Ground", i * 10)).ToList();
        Set(env.AddComponent<ObjectTracker>(), "children", grounds);
        var prefabs = Make("Prefabs");
        // Inactive, so the Spike and Platform templates below run no scripts, and Pieces does not
        // count them since their parent is not Env.
        prefabs.SetActive(false);
        Set(Make("Spawner", scroller, x: 20).AddComponent<EnvSpawner>(), "sinmultiplier", 2f, "envholder", env,
            "objects", new[] { Piece("Spike", prefabs, "Lethal", 0), Piece("Platform", prefabs, "Ground", 0) });

        var menu = Make("MainMenu");
        var submit = Make("ScoreSubmitScreen");
        submit.SetActive(false);
        var playername = Make("PlayerName", submit).AddComponent<Text>();
        var scores = Make("ScoreScreen");
        scores.SetActive(false);
        var scoretext = Make("ScoreCounter").AddComponent<Text>();
        Set(scoretext.gameObject.AddComponent<Scoremanager>(), "scoretext", scoretext, "player", player.transform);
        // The field named killwall receives the Scroller's transform, not the KillWall object.
        Set(managers.AddComponent<GameStateManager>(), "mainmenu", menu, "scoreScreen", scores, "cam", cam,
            "scoreSubmitscreen", submit, "env", env, "player", player, "playername", playername, "killwall", scroller.transform);
        Set(managers.AddComponent<Highscoresystem>(), "highscorer_name", Make("Names", scores).AddComponent<Text>(),
            "highscorer_score", Make("Scores", scores).AddComponent<Text>(), "playername", playername, "scorecounter", scoretext,
            "highscoreserver", highscoreserver);
        // One frame gives Awake, Start and Update to the scripts of active objects; those under
        // the hidden screens and Prefabs wait until shown.
        Play(1 / 60f);
        return s = scene;
    }

    // Sets serialized fields, given as name and value pairs, as the engine's scene loader does.
    static void Set(Component script, params object[] fields)
    {
        // Reads the array as name, value pairs; a name with no matching instance field makes
        // GetField return null and SetValue throw, and an odd count reads past the end.
        for (int i = 0; i < fields.Length; i += 2)
        {
            script.GetType().GetField((string)fields[i], Engine.Flags)
                .SetValue(script, fields[i + 1]);
        }
    }

    // Plays frames at 60 a second with the keys held and the Horizontal axis at right.
    public static void Play(float seconds, float right = 0, params KeyCode[] keys)
    {
        // Runs round(seconds × 60) frames, 2.3 s giving 138, and sets the keys and axis anew each
        // frame, so keys count as released as soon as a call without them plays.
        for (int i = 0; i < MathF.Round(seconds * 60); i++)
        {
            Input.held.Clear();
            Input.held.UnionWith(keys);
            Input.horizontal = right;
            Engine.Frame(1 / 60f);
        }
    }

    /// <summary>
    /// Calls OnCollisionEnter2D on every component of target that has it, passing other's
    /// Collider2D as the collision's collider, or null when other has none.
    /// </summary>
    public static void Hit(GameObject target, GameObject other) =>
        target.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<Collider2D>()));

    /// <summary>
    /// Direct children of Env, active or not: the four grounds and each spawned clone, in creation
    /// order.
    /// </summary>
    public static List<GameObject> Pieces() => Engine.objects.Where(g => g.transform.parent == s["Env"].transform).ToList();

    /// <summary>
    /// The first active Lethal piece under Env, so a spawned clone rather than the Spike template,
    /// or null when there is none.
    /// </summary>
    static GameObject Spike() => Pieces().FirstOrDefault(p => p.tag == "Lethal" && p.activeSelf);

    static void Show(string step)
    {
        var body = s["Player"].GetComponent<Rigidbody2D>();
        Vector2 p = body.transform.position;
        // Uses activeInHierarchy, so an object under a hidden parent reads as off.
        string On(string name) => s[name].activeInHierarchy ? "up" : "off";
        string List(string name) => s[name].GetComponent<Text>().text.Replace("\n", " ");
        Console.WriteLine($"{step}:\n  menu {On("MainMenu")}, submit {On("ScoreSubmitScreen")}, scores {On("ScoreScreen")}, world {On("Env")}; "
            + $"player ({p.x:0.0}, {p.y:0.0}) {body.bodyType}, speed ({body.velocity.x:0.0}, {body.velocity.y:0.0}), "
            + $"sprite {s["Player"].GetComponent<SpriteRenderer>().sprite?.name}, score {List("ScoreCounter")}\n"
            + $"  camera size {s["Camera"].GetComponent<Camera>().orthographicSize:0.0}, kill wall x {s["Scroller"].transform.position.x:0.0}, "
            + $"Env pieces on {Pieces().Count(g => g.activeSelf)} of {Pieces().Count}, spawned {Pieces().Count(g => g.name.EndsWith("(Clone)"))}, "
            + $"list [{List("Names")}] [{List("Scores")}]");
    }
}
