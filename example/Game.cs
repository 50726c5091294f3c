/*
 * Builds a dice scene in code, runs it frame by frame on a fixed 0.02-second clock and turns typed
 * command lines into touches, taps, tilts and key presses. The constructor sets the device and
 * screen state, lays out the colliders, makes two prefabs and sets up a creator component, then
 * runs one frame. Every later frame goes through Frame, which sends Start once per object, then
 * FixedUpdate, a physics step and Update, and lets pending destroys take effect last. Run parses a
 * line, sets the static Input fields, runs the frames it needs and, except for a tilt, clears the
 * input again. State then reports what a caller sees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the host's part for the scripts in src/. It builds the scene in code, as the
/// Unity scene wires it, runs the frames on a simulated clock and turns typed lines into input.
/// </summary>
public class Game {
    public readonly creator creator;
    /// <summary>
    /// Objects that have already been sent Start, kept across frames so that each object gets Start
    /// once; they are compared by reference, since Object leaves Equals alone.
    /// </summary>
    readonly HashSet<GameObject> started = new HashSet<GameObject>();
    /// <summary>
    /// The clock is derived from this count, so after the constructor's frame realtimeSinceStartup
    /// reads 0.02.
    /// </summary>
    int frames;

    public Game(iPhoneGeneration generation, RuntimePlatform platform) {
        iPhoneSettings.generation = generation;
        Application.platform = platform;
        // Fifty frames to a simulated second; wait, the clock and the physics step all use this
        // value.
        Time.deltaTime = 0.02f;
        Screen.width = 480;
        Screen.height = 320;
        Screen.fullScreen = true;

        Camera cam = Part<Camera>("camera", 0, 8, -5);
        GameObject lookat = new GameObject("lookat");
        // The board and its walls, high enough to keep the throws in; the floor below it; and
        // high above, the box that a die's upward axis reaches within 30 units if it is within
        // about 45 degrees of straight up.
        Box("export", 0, -0.5f, 0, 5, 1, 6);
        // The side walls are 0.2 thick at x = ±2.6, so their inner faces at ±2.5 meet the board's
        // edges; with centre y = 5 and height 10 they reach from y = 0 to 10.
        Box("export", -2.6f, 5, 0, 0.2f, 10, 6.4f);
        Box("export", 2.6f, 5, 0, 0.2f, 10, 6.4f);
        // The end walls at z = ±3.1 meet the board's ends at ±3 and are 5.4 wide, so they close
        // the corners with the side walls.
        Box("export", 0, 5, -3.1f, 5.4f, 10, 0.2f);
        Box("export", 0, 5, 3.1f, 5.4f, 10, 0.2f);
        // Its top, at y = -4.5, lies below the board, so a die that leaves the board lands on it.
        Box("colliderunten", 0, -5, 0, 100, 1, 100);
        Box("eyechecker", 0, 21.9f, 0, 100, 1, 100);
        // The controls, in front of the board.
        Box("minustext", -1.8f, 0.3f, -3.6f, 1, 0.6f, 0.2f);
        Box("plustext", -0.6f, 0.3f, -3.6f, 1, 0.6f, 0.2f);
        GameObject shake = Box("shakeallowedtext", 0.6f, 0.3f, -3.6f, 1, 0.6f, 0.2f);
        shake.AddComponent<TextMesh>().text = "Shaking On";
        GameObject bounce = Box("bouncetext", 1.8f, 0.3f, -3.6f, 1, 0.6f, 0.2f);
        bounce.AddComponent<TextMesh>().text = "Bouncemode Off";

        // Prefabs stay out of the scene, so only their (Clone) copies are found, stepped and hit
        // by rays.
        GameObject shadow = new GameObject("shadow", prefab: true);
        shadow.AddComponent<shadowfollower>();
        GameObject die = new GameObject("die", prefab: true);
        die.AddComponent<Rigidbody>();
        die.AddComponent<Collider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        collisonsound sound = die.AddComponent<collisonsound>();
        // These are scene objects, and Instantiate copies components member by member, so every
        // die copy shares these four sources and the same shadowpref.
        sound.audio1 = Part<AudioSource>("audio1");
        sound.audio2 = Part<AudioSource>("audio2");
        sound.audio3 = Part<AudioSource>("audio3");
        sound.audio4 = Part<AudioSource>("audio4");
        sound.shadowpref = shadow;

        // Turned so that local y points along -z: randomroller's throws then point inward.
        creator = Part<creator>("creator");
        creator.transform.rotation = Quaternion.Euler(-90, 0, 0);
        creator.Dienewpref = die;
        creator.number = 3;
        creator.abstand = 1.5f;
        creator.gamemode = 1;
        creator.cam = cam;
        creator.lookat = lookat;
        creator.scorer = Part<TextMesh>("scorer").gameObject;
        creator.shakeallowedtext = shake;
        creator.bouncetext = bounce;
        creator.dieMaterial = new PhysicMaterial { name = "die" };
        creator.bounceMaterial = new PhysicMaterial { name = "bounce" };
        creator.speaker1 = Part<AudioSource>("speaker1");
        creator.speaker2 = Part<AudioSource>("speaker2");
        creator.speaker3 = Part<AudioSource>("speaker3");
        creator.speaker4 = Part<AudioSource>("speaker4");
        creator.speaker5 = Part<AudioSource>("speaker5");
        creator.speaker6 = Part<AudioSource>("speaker6");
        creator.speaker7 = Part<AudioSource>("speaker7");
        // Runs the first frame so that every object has been sent Start before the constructor
        // returns.
        Frame();
    }

    /// <summary>
    /// Each part gets its own scene object at the given position; the returned component's
    /// gameObject leads back to it.
    /// </summary>
    static T Part<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component, new() {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, z);
        return o.AddComponent<T>();
    }

    static GameObject Box(string name, float x, float y, float z, float width, float height, float depth) {
        // The collider is centred on the position, so the box spans position ± size / 2 on each
        // axis.
        Collider box = Part<Collider>(name, x, y, z);
        box.size = new Vector3(width, height, depth);
        return box.gameObject;
    }

    void Frame() {
        // The count goes up first, so frame 3 reads 0.06 seconds.
        Time.realtimeSinceStartup = ++frames * Time.deltaTime;
        // A snapshot: objects made during this frame, such as copies made in Start or Update, get
        // their first messages in the next frame.
        GameObject[] all = (GameObject[]) Object.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject o in all) if (started.Add(o)) o.SendMessage("Start");
        foreach (GameObject o in all) o.SendMessage("FixedUpdate");
        // Physics runs between FixedUpdate and Update, so a force added in FixedUpdate moves its
        // body in the same frame, and Update sees the new positions.
        Physics.Simulate(Time.deltaTime);
        foreach (GameObject o in all) o.SendMessage("Update");
        // Last, so an object destroyed this frame still gets the rest of this frame's messages and
        // leaves the scene only now.
        Object.EndFrame();
    }

    public void Run(string line) {
        // Repeated spaces are dropped; an empty line leaves no words and falls through to the
        // usage text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command must parse as an invariant-culture number, or float.Parse
        // throws; with too few numbers, the indexing below throws.
        float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        switch (words.FirstOrDefault()) {
            case "tap":
                // A tap spans two frames: pressed and held in the first, released in the second,
                // with each flag cleared after its frame.
                Input.mousePosition = new Vector3(n[0], n[1], 0);
                Input.mouseButtonDown = Input.mouseButton = true;
                Frame();
                Input.mouseButtonDown = Input.mouseButton = false;
                Input.mouseButtonUp = true;
                Frame();
                Input.mouseButtonUp = false;
                break;
            case "drag": Slide(n[0], n[1], n[2], n[3], false); break;
            // A pinch takes only the two finger spreads, so the y values are zero.
            case "pinch": Slide(n[0], 0, n[1], 0, true); break;
            // The tilt is not reset, so it holds for every later frame until the next tilt.
            case "tilt": Input.acceleration = new Vector3(n[0], n[1], 0); Frame(); break;
            case "back":
                Input.keys.Add(KeyCode.Escape);
                Frame();
                Input.keys.Remove(KeyCode.Escape);
                break;
            // Seconds become frames, rounded to the nearest so that a float quotient just off a
            // whole number still counts: wait 1.5 runs 75 frames, and wait 0.005 runs none.
            case "wait": for (int i = (int) Math.Round(n[0] / Time.deltaTime); i > 0; i--) Frame(); break;
            default: Console.WriteLine("commands: tap X Y, drag X1 Y1 X2 Y2, pinch D1 D2, tilt X Y, back, wait S"); break;
        }
    }

    // One finger from (x1, y1) to (x2, y2), or two fingers about the screen's centre from x1 to x2
    // pixels apart, moving at most 10 pixels a frame; then the fingers lift.
    void Slide(float x1, float y1, float x2, float y2, bool pinch) {
        // Ten pixels a step along the longer axis, and at least one step: a 100-pixel drag takes
        // 10 steps, and a zero-length one takes 1.
        int steps = Math.Max(1, (int) Math.Ceiling(Math.Max(Math.Abs(x2 - x1), Math.Abs(y2 - y1)) / 10));
        // That gives steps + 1 frames with fingers down, so drag 240 160 140 160 takes 11 of them
        // plus the lift, 12 frames in all.
        for (int i = 0; i <= steps; i++) {
            // At i = 5 of 10 in drag 240 160 140 160, x is 190.
            float x = x1 + (x2 - x1) * i / steps, y = y1 + (y2 - y1) * i / steps;
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            // The pinch fingers sit on the screen's middle row, x pixels apart and centred on it:
            // with x = 100 they are at 190 and 290.
            Input.touches = pinch
                ? new[] { Finger(Screen.width / 2 - x / 2, Screen.height / 2, phase), Finger(Screen.width / 2 + x / 2, Screen.height / 2, phase) }
                : new[] { Finger(x, y, phase) };
            Frame();
        }
        Input.touches = new Touch[0];
        Frame();
    }

    public static Touch Finger(float x, float y, TouchPhase phase) { return new Touch { phase = phase, position = new Vector2(x, y) }; }

    public GameObject[] Dice() {
        // Copies of the die prefab, matched by the name Instantiate gives them; a destroyed die
        // stays listed until its frame ends.
        return ((GameObject[]) Object.FindObjectsOfType(typeof(GameObject))).Where(o => o.name == creator.Dienewpref.name + "(Clone)").ToArray();
    }

    /// <summary>
    /// Throws when the object has no TextMesh.
    /// </summary>
    public static string Text(GameObject o) { return ((TextMesh) o.GetComponent(typeof(TextMesh))).text; }

    public string State() {
        GameObject[] dice = Dice();
        // Positions and rotations print to two decimals.
        return $"score {Text(creator.scorer)} | dice {dice.Length} | {Text(creator.shakeallowedtext)} | {Text(creator.bouncetext)}"
            + $" | camera {creator.cam.transform.position} | full screen {Screen.fullScreen}"
            + string.Concat(dice.Select(d => $"\n  {d.name} at {d.transform.position} rotation {d.transform.rotation}"));
    }

    // Optional arguments: the device generation and the platform, by their enum names.
    static void Main(string[] args) {
        Game game = new Game(args.Length > 0 ? Enum.Parse<iPhoneGeneration>(args[0]) : iPhoneGeneration.iPhone3GS,
                             args.Length > 1 ? Enum.Parse<RuntimePlatform>(args[1]) : RuntimePlatform.IPhonePlayer);
        Console.WriteLine(game.State());
        // Stops at the end of input, or once Application.Quit has been called, such as by the back
        // key on Android.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null; ) {
            game.Run(line);
            Console.WriteLine(game.State());
        }
    }
}
