/*
 * Does the host's part for the game's scene: builds in code the objects that Unity's scene would
 * hold, sets the scripts' serialized fields the way scene loading sets them, loads the scene and
 * runs its first frame. Then it takes typed commands (canvas buttons, name field, Move and Jump
 * input, waiting) and prints what the screen shows.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class GameScene
{
    public const string MOVE_CONTROL = "<Gamepad>/leftStick";
    public const string JUMP_CONTROL = "<Keyboard>/space";
    public const string USAGE = "commands: StartPlaying 0|1|2, ShowScoreBoard 0|1|2, AbortTry, ConfirmName, ResetScores, Quit, "
        + "name TEXT, move X Y, jump down, jump up, wait SECONDS";
    private const int SCREEN_WIDTH = 40;

    public CanvasController canvas;
    public PlayerController player;
    public GameObject[] stars;
    private TMP_InputField nameField;
    private GameObject finish;

    /// <summary>
    /// Builds and loads a new scene, then runs its first frame.
    /// </summary>
    public static GameScene Load(bool debugPlay)
    {
        Host.NewScene();
        GameScene scene = new GameScene();

        GameObject canvasObject = new GameObject("canvas");
        scene.canvas = canvasObject.AddComponent<CanvasController>();
        Serialize(scene.canvas, "timeText", Text(canvasObject, "time", ""));
        Serialize(scene.canvas, "pointsText", Text(canvasObject, "points", ""));
        GameObject holdPanel = Child(canvasObject, "hold panel");
        GameObject menu = Child(canvasObject, "menu");
        GameObject startButtons = Child(menu, "start buttons");
        foreach (string button in new[] { "StartPlaying 0: 60 s", "StartPlaying 1: 120 s", "StartPlaying 2: endless", "ShowScoreBoard 0|1|2: scores", "ResetScores: press twice", "Quit" })
        {
            Text(startButtons, "button", button);
        }
        GameObject scoreboard = Child(menu, "scoreboard");
        GameObject nameInput = Child(menu, "name input");
        Text(nameInput, "label", "name TEXT, then ConfirmName");
        scene.nameField = Child(nameInput, "name field").AddComponent<TMP_InputField>();
        Serialize(scene.canvas, "holdText", Text(holdPanel, "hold", ""));
        Serialize(scene.canvas, "menu", menu);
        Serialize(scene.canvas, "startButtons", startButtons);
        Serialize(scene.canvas, "scoreboard", scoreboard);
        Serialize(scene.canvas, "nameInput", nameInput);
        Serialize(scene.canvas, "nameInputField", scene.nameField);
        Serialize(scene.canvas, "scoreboardText", Text(scoreboard, "board", ""));
        Serialize(scene.canvas, "debugPlay", debugPlay);

        GameObject ball = new GameObject("ball");
        ball.transform.position = new Vector3(1.5f, 0.01f);
        ball.AddComponent<Rigidbody2D>();
        Color startColor = new Color(0f, 0.5f, 1f);
        ball.AddComponent<SpriteRenderer>().color = startColor;
        ball.AddComponent<CircleCollider2D>();
        scene.player = ball.AddComponent<PlayerController>();
        Serialize(scene.player, "speed", 1000f);
        Serialize(scene.player, "maxHold", 3f);
        Serialize(scene.player, "anglePercent", 0.5f);
        Serialize(scene.player, "airSpeed", 500f);
        Serialize(scene.player, "holdCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 1f)));
        Serialize(scene.player, "startColor", startColor);
        Serialize(scene.player, "fullyPressedColor", new Color(1f, 0f, 0f));
        Serialize(scene.player, "topIndicator", Child(ball, "up marker"));
        Serialize(scene.player, "leftIndicator", Child(ball, "left marker"));
        Serialize(scene.player, "rightIndicator", Child(ball, "right marker"));

        // The stars lie on the path of a fully charged right jump, which then reaches the finish.
        GameObject starParent = new GameObject("stars");
        starParent.AddComponent<StarActivator>();
        scene.stars = new[] { Star(starParent, 4.5f, 2.5f, 50), Star(starParent, 8.5f, 4.5f, 100) };
        scene.finish = Trigger(new GameObject("finish"), 1f);
        scene.finish.tag = "Finish";
        scene.finish.transform.position = new Vector3(11.5f, 5f);

        Host.Load();
        Host.Frame();
        return scene;
    }

    /// <summary>
    /// Runs one typed command and then one frame, or for wait as many frames as its time takes.
    /// Returns false for a command it does not know.
    /// </summary>
    public bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        float x = 0f, y = 0f;
        int argument = 0;
        switch (words.FirstOrDefault())
        {
            case "name":
                nameField.text = line.Trim().Substring(words[0].Length).Trim();
                break;
            case "move" when words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y):
                InputSystem.Send(MOVE_CONTROL, new Vector2(x, y));
                break;
            case "jump" when words.Length == 2 && (words[1] == "down" || words[1] == "up"):
                InputSystem.Send(JUMP_CONTROL, words[1] == "down" ? 1f : 0f);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], out x) && x >= 0f:
                frames = (int)Math.Round(x / Host.FRAME_TIME);
                break;
            case null:
                return false;
            default:
                // A canvas button calls a public method of CanvasController with its int argument.
                MethodInfo button = typeof(CanvasController).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (button == null || button.GetParameters().Length != words.Length - 1 || (words.Length == 2 && !int.TryParse(words[1], out argument)))
                {
                    return false;
                }
                button.Invoke(canvas, BindingFlags.DoNotWrapExceptions, null, words.Length == 1 ? null : new object[] { argument }, null);
                break;
        }
        for (int i = 0; i < frames && !Host.quitRequested; i++)
        {
            Host.Frame();
        }
        return true;
    }

    /// <summary>
    /// Each visible element of the canvas with its text, then the ball, the stars and the finish
    /// while the ball is shown.
    /// </summary>
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        Print(canvas.transform, "", screen);
        if (player.gameObject.activeInHierarchy)
        {
            Transform ball = player.transform;
            string markers = string.Join(", ", Enumerable.Range(0, ball.childCount).Select(ball.GetChild).Where(m => m.gameObject.activeSelf).Select(m => m.gameObject.name));
            screen.AppendLine("ball " + ball.position + " " + player.GetComponent<SpriteRenderer>().color + " " + markers);
            foreach (GameObject target in stars.Append(finish).Where(t => t.activeSelf))
            {
                screen.AppendLine(target.name + " " + target.transform.position);
            }
        }
        return screen.ToString();
    }

    private static void Print(Transform element, string indent, StringBuilder screen)
    {
        if (!element.gameObject.activeSelf)
        {
            return;
        }
        string text = element.GetComponent<TextMeshProUGUI>()?.text ?? element.GetComponent<TMP_InputField>()?.text;
        screen.AppendLine(indent + element.gameObject.name + (text == null ? "" : ": " + Render(text).Replace("\n", "\n" + indent + "  ")));
        for (int i = 0; i < element.childCount; i++)
        {
            Print(element.GetChild(i), indent + "  ", screen);
        }
    }

    /// <summary>
    /// Shows rich text as the screen would: <br> breaks the line, <pos=N%> moves to that column,
    /// and the other tags only style the text.
    /// </summary>
    private static string Render(string richText)
    {
        StringBuilder shown = new StringBuilder();
        foreach (string part in Regex.Split(richText, "(<[^>]*>)"))
        {
            Match position = Regex.Match(part, @"^<pos=(\d+)%>$");
            int lineStart = shown.ToString().LastIndexOf('\n') + 1;
            if (part == "<br>")
            {
                shown.Append('\n');
            }
            else if (position.Success)
            {
                shown.Append(' ', Math.Max(0, lineStart + int.Parse(position.Groups[1].Value) * SCREEN_WIDTH / 100 - shown.Length));
            }
            else if (!part.StartsWith("<"))
            {
                shown.Append(part);
            }
        }
        return shown.ToString().TrimEnd('\n');
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name, string text)
    {
        TextMeshProUGUI element = Child(parent, name).AddComponent<TextMeshProUGUI>();
        element.text = text;
        return element;
    }

    private static GameObject Star(GameObject parent, float x, float y, int points)
    {
        GameObject star = Trigger(Child(parent, "star " + points), 0.5f);
        star.transform.position = new Vector3(x, y);
        star.AddComponent<StarScript>().points = points;
        return star;
    }

    private static GameObject Trigger(GameObject gameObject, float radius)
    {
        CircleCollider2D collider = gameObject.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = radius;
        return gameObject;
    }

    /// <summary>
    /// Sets a script's serialized field, private or not, as Unity's scene loading does.
    /// </summary>
    private static void Serialize(object script, string field, object value)
    {
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
    }
}
