// Plays the Unity engine's part for Ball: the scene, the frames, the 2D physics and the keys, read from
// standard input. Each line: the keys held (W S D UpArrow DownArrow LeftArrow, NewGame and Cancel click
// those buttons) and, last, how many frames of 0.02 s (1 if none).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

// Builds a scene around one Ball, prints its state, then passes each input line to Turn and prints
// the result until input ends or the quit flag is set. Scene keeps every collidable box in
// creation order. Turn parses a line and sends its button clicks. Then, frame by frame, it
// advances Time.time, sets the held keys, runs due invokes, and sends Update plus a Move step to
// the ball while it is active. State renders positions, scores and labels as one line.
var scene = new Scene();
Console.WriteLine(scene.State());
string line;
// The quit flag is checked before reading, so a quit during a turn ends the loop without consuming
// another line.
while (!Application.quitCalled && (line = Console.ReadLine()) != null) {
    Console.WriteLine(scene.Turn(line));
}

public class Scene {
    public readonly Ball ball;
    /// <summary>
    /// Widths and heights are full extents, and Move compares against half of each; Move stops at
    /// the first box hit, so this list order decides which box wins.
    /// </summary>
    readonly List<(GameObject box, float width, float height)> boxes = new List<(GameObject, float, float)>();
    /// <summary>
    /// Time.time is computed from this count rather than summed, so rounding does not build up over
    /// many frames.
    /// </summary>
    int frames;

    public Scene() {
        // German culture makes numbers formatted in State use a decimal comma, e.g. 1,00 s.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Starts with no keys held, so the first turn's keys all count as newly pressed.
        Input.Hold();
        var ballObject = new GameObject("Ball");
        ballObject.transform.position = new Vector3(-6.63f, 0, 0);
        // Move fetches this body with GetComponent on every frame.
        ballObject.AddComponent<Rigidbody2D>();
        ball = ballObject.AddComponent<Ball>();
        ball.leftPlayer = Box("Player", -7.1f, 0, 0.4f, 1.6f);
        ball.rightPlayer = Box("Player", 7.1f, 0, 0.4f, 1.6f);
        Box("Wall", 0, 4.5f, 20, 1);
        Box("Wall", 0, -4.5f, 20, 1);
        Box("LeftDangerZone", -8.5f, 0, 1, 8);
        Box("RightDangerZone", 8.5f, 0, 1, 8);
        Box("Blocker", 0, 0, 0.4f, 1);
        ball.collisionSound = Sound("Kollision");
        ball.winSound = Sound("Sieg");
        ball.getPointSound = Sound("Punkt");
        ball.leftPlayerPointsInfo = Label("0");
        ball.rightPlayerPointsInfo = Label("0");
        ball.timeInfo = Label("Zeit: 90,0 sec");
        ball.resultInfo = Label("");
        ball.newGameButton = new GameObject("NewGame").AddComponent<Button>();
        ball.cancelButton = new GameObject("Cancel").AddComponent<Button>();
        // Sent only after every field above is assigned.
        ball.SendMessage("Start");
    }

    GameObject Box(string tag, float x, float y, float width, float height) {
        // The name doubles as the tag, which the Collision2D's transform exposes to Ball.
        var box = new GameObject(tag) { tag = tag };
        box.transform.position = new Vector3(x, y, 0);
        boxes.Add((box, width, height));
        return box;
    }

    static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    static Text Label(string text) {
        var label = new GameObject(text).AddComponent<Text>();
        label.text = text;
        label.color = Color.white;
        return label;
    }

    // Runs the line's clicks and frames and tells what a player sees; a line with an unknown word is skipped.
    public string Turn(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var keys = new List<KeyCode>();
        var clicks = new List<Button>();
        int count = 1;
        for (int i = 0; i < words.Length; i++) {
            // Matches names case-sensitively; a numeric word is not a name, so it falls through to
            // the count check.
            if (Enum.IsDefined(typeof(KeyCode), words[i])) {
                keys.Add(Enum.Parse<KeyCode>(words[i]));
            } else if (words[i] == "NewGame" || words[i] == "Cancel") {
                clicks.Add(words[i] == "NewGame" ? ball.newGameButton : ball.cancelButton);
            } else if (i < words.Length - 1 || !int.TryParse(words[i], out count)) {
                return "Unbekannt: " + words[i];
            }
        }
        // The scene wires each button to Ball's On<name>ButtonClick.
        foreach (var button in clicks) {
            // Clicks on hidden buttons are dropped.
            if (button.gameObject.activeSelf) {
                ball.SendMessage("On" + button.gameObject.name + "ButtonClick");
            }
        }
        for (int i = 0; i < count; i++) {
            // Time moves first, so an Invoke due at this frame's time fires in this same frame.
            Time.time = ++frames * Time.deltaTime;
            // Repeating the same keys every frame makes GetKeyDown true only in the turn's first
            // frame, and only for keys not held at the end of the previous turn.
            Input.Hold(keys.ToArray());
            // Runs before the active check, so invokes also fire while the ball is hidden.
            MonoBehaviour.RunDueInvokes();
            if (ball.gameObject.activeSelf) {
                ball.SendMessage("Update");
                Move();
            }
        }
        return State();
    }

    // The ball is a point; entering the box of an active object turns round the velocity across the side it
    // crossed, then Ball hears of the collision.
    void Move() {
        var body = ball.GetComponent<Rigidbody2D>();
        var from = ball.transform.position;
        // One explicit step: velocity (5; 0) moves the ball 0,1 to the right per frame.
        var to = new Vector3(from.x + body.velocity.x * Time.deltaTime, from.y + body.velocity.y * Time.deltaTime, 0);
        ball.transform.position = to;
        foreach (var (box, width, height) in boxes) {
            var center = box.transform.position;
            // Blocker example: width 0,4, from x −0,25 to −0,15 gives |−0,25| ≥ 0,2, so the hit is
            // on a side and x flips.
            bool acrossX = Math.Abs(from.x - center.x) >= width / 2;
            // A ball that started the frame inside a box is not hit again, so it can leave without
            // flipping back and forth.
            if (box.activeSelf && Math.Abs(to.x - center.x) < width / 2 && Math.Abs(to.y - center.y) < height / 2
                    && (acrossX || Math.Abs(from.y - center.y) >= height / 2)) {
                body.velocity = acrossX ? body.velocity with { x = -body.velocity.x } : body.velocity with { y = -body.velocity.y };
                ball.SendMessage("OnCollisionEnter2D", new Collision2D { transform = box.transform });
                // At most one hit per frame.
                return;
            }
        }
    }

    public string State() {
        string state = $"{Time.time:0.00} s  Ball {Place(ball.gameObject)}  Schläger {Place(ball.leftPlayer)} {Place(ball.rightPlayer)}"
            + $"  Punkte {ball.leftPlayerPointsInfo.text}:{ball.rightPlayerPointsInfo.text}"
            + $"  {ball.timeInfo.text} ({(ball.timeInfo.color == Color.red ? "rot" : "weiß")})  {ball.resultInfo.text}";
        foreach (var button in new[] { ball.newGameButton, ball.cancelButton }) {
            if (button.gameObject.activeSelf) {
                state += " [" + button.gameObject.name + "]";
            }
        }
        return state;
    }

    /// <summary>
    /// Inactive objects show as versteckt instead of a position.
    /// </summary>
    static string Place(GameObject thing) =>
        thing.activeSelf ? $"({thing.transform.position.x:0.00}; {thing.transform.position.y:0.00})" : "versteckt";
}
