/*
 * Checks the dice game end to end: each test rebuilds the scene through Start, drives it with the
 * same command lines the console takes and reads the creator's fields, the label texts, the dice
 * and the captured console. The scene, the input and the console are static, so Start first
 * destroys every scene object and resets the tilt, and the tests run one at a time. Times in the
 * tests follow from the 0.02-second frame: wait S adds round(S / 0.02) frames, and each tap adds
 * two.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps one scene and one console for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/jobs.md, through the start's scene, frames and typed lines; then the
/// rules and branches that the jobs rest on.
/// </summary>
public class GameTests {
    /// <summary>
    /// Screen points of the four control labels and of the screen's centre, which lies over the
    /// board.
    /// </summary>
    const string Minus = "tap 170 50", Plus = "tap 217 50", Shake = "tap 263 50", Bounce = "tap 309 50", Board = "tap 240 160";
    /// <summary>
    /// Turned this way, each of a die's three axes is about 55 degrees from vertical, more than the
    /// roughly 45 degrees the eye checker box needs, so no face reads as up.
    /// </summary>
    static readonly Quaternion NoFaceUp = Quaternion.Euler(35, 0, 45);

    /// <summary>
    /// Said returns what was printed since the last read and clears it, so each check sees only new
    /// output.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    Game game;

    public GameTests() { Console.SetOut(output); }

    creator Start(iPhoneGeneration generation = iPhoneGeneration.iPhone3GS, RuntimePlatform platform = RuntimePlatform.IPhonePlayer) {
        // Destroy only marks objects; EndFrame then empties the static scene, so the new Game
        // starts from nothing.
        foreach (GameObject o in Object.FindObjectsOfType(typeof(GameObject))) Object.Destroy(o);
        Object.EndFrame();
        // The tilt persists in the static Input between tests, so it goes back to zero here.
        Input.acceleration = Vector3.zero;
        game = new Game(generation, platform);
        return game.creator;
    }

    void Run(params string[] lines) { foreach (string line in lines) game.Run(line); }
    string Score() { return Game.Text(game.creator.scorer); }
    string Said() { string said = output.ToString(); output.GetStringBuilder().Clear(); return said; }
    void Turn(params Quaternion[] rotations) {
        GameObject[] dice = game.Dice();
        // Rotations are handed out in turn: with one rotation every die gets it, and with three
        // each die gets its own.
        for (int i = 0; i < dice.Length; i++) dice[i].transform.rotation = rotations[i % rotations.Length];
    }

    [Fact]
    public void SceneStartThrowsTheDiceFromACorner() {
        creator c = Start();
        GameObject[] dice = game.Dice();
        // The constructor's single frame is enough to keep the screen awake, play speaker4 and set
        // the score to 00.
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Contains("play speaker4", Said());
        Assert.Equal("00", Score());
        Assert.Equal(3, dice.Length);
        Assert.All(dice, d => Assert.Equal("die(Clone)", d.name));
        // All start on one side of the board and fly inward.
        Assert.All(dice, d => Assert.True(d.transform.position.x * d.rigidbody.velocity.x < 0 && d.transform.position.z * d.rigidbody.velocity.z < 0));
        // An iPhone3GS allows up to six dice.
        Assert.Equal(6, c.maxnumber);
        // Five frames later, each of the three dice has its shadow.
        Run("wait 0.1");
        Assert.Equal(3, Object.FindObjectsOfType(typeof(shadowfollower)).Length);
    }

    [Fact]
    public void OlderDevicesGetFourDiceAndShakingOff() {
        creator c = Start(iPhoneGeneration.iPodTouch2Gen);
        // An iPodTouch2Gen allows four dice and starts with shaking off.
        Assert.Equal(4, c.maxnumber);
        Assert.False(c.shaking);
        Assert.Equal("Shaking off", Game.Text(c.shakeallowedtext));
    }

    [Fact]
    public void ReadingShowsTheSumOfTheFacesUp() {
        Start();
        Run("wait 1.5");
        Turn(Quaternion.Euler(0, 0, 0), Quaternion.Euler(90, 0, 0), Quaternion.Euler(0, 0, 90));
        // The turned dice are not read at once: the score still shows 00 and changes to 10 within
        // the next second.
        Assert.Equal("00", Score());
        Run("wait 1");
        Assert.Equal("10", Score());
    }

    [Fact]
    public void UnreadDiceAreRetriedThenShownAsXxThenRolledOnlyInAutoplayWithoutBounce() {
        Start();
        Run("wait 1.5");
        GameObject[] first = game.Dice();
        Turn(NoFaceUp);
        // From the turn at about 1.5 seconds, 4.4 more seconds still show 00; half a second after
        // that the score reads xx, and the same dice are still there.
        Run("wait 4.4");
        Assert.Equal("00", Score());
        Run("wait 0.5");
        Assert.Equal("xx", Score());
        Assert.All(first, d => Assert.True(d != null));
        // Two seconds later, in autoplay, those dice are gone and a new throw has reset the score
        // to 00.
        Run("wait 2");
        Assert.All(first, d => Assert.True(d == null));
        Assert.Equal("00", Score());

        // A shake turns autoplay off: the reading stops after its fourth try.
        Start();
        Run("wait 1.5");
        first = game.Dice();
        Turn(NoFaceUp);
        // A tilt of 0.5 from rest counts as a shake; ten seconds on, the dice still show xx and
        // are kept.
        Run("tilt 0.5 0", "wait 10");
        Assert.Equal("xx", Score());
        Assert.All(first, d => Assert.True(d != null));

        // So does bounce mode.
        Start();
        Run(Bounce, "wait 1.5");
        first = game.Dice();
        Turn(NoFaceUp);
        Run("wait 10");
        Assert.Equal("xx", Score());
        Assert.All(first, d => Assert.True(d != null));
        // The tap that settles them starts the tries again from the first.
        Run(Board, "wait 2");
        Assert.All(first, d => Assert.True(d != null));
        Turn(Quaternion.Euler(0, 0, 0));
        Run("wait 2");
        // All three are turned the same way and read again once the tries restart.
        Assert.Equal("12", Score());
    }

    [Fact]
    public void TapOnTheBoardThrowsNewDice() {
        Start();
        Run("wait 3");
        GameObject[] old = game.Dice();
        // The tap's two frames are enough: the old dice are gone, three new ones are in and the
        // score is back to 00.
        Run(Board);
        Assert.All(old, d => Assert.True(d == null));
        Assert.Equal(3, game.Dice().Length);
        Assert.Equal("00", Score());
    }

    [Fact]
    public void FirstTapInBounceModeSettlesTheDiceAndTheNextThrows() {
        creator c = Start();
        Run(Bounce);
        GameObject[] dice = game.Dice();
        Run("wait 3", Board);
        // The board tap after 3 seconds switches the bounced dice to the die material and turns
        // bounce mode off without a new throw.
        Assert.All(dice, d => Assert.Same(c.dieMaterial, d.collider.material));
        Assert.False(c.bouncemode);
        Assert.Equal(3, c.rolltimerstartedat);
        // The next board tap throws new dice with the bounce material and turns bounce mode back
        // on.
        Run(Board);
        Assert.All(dice, d => Assert.True(d == null));
        Assert.True(c.bouncemode);
        Assert.All(game.Dice(), d => Assert.Same(c.bounceMaterial, d.collider.material));
    }

    [Fact]
    public void PlusAndMinusChangeTheCountAndThrowAgain() {
        creator c = Start();
        GameObject[] old = game.Dice();
        // Plus raises the count from 3 to 4 and throws again; the two Minus taps below take it to
        // 2.
        Run(Plus);
        Assert.Equal(4, c.number);
        Assert.Equal(4, game.Dice().Length);
        Assert.All(old, d => Assert.True(d == null));
        Run(Minus, Minus);
        Assert.Equal(2, game.Dice().Length);
    }

    [Fact]
    public void TheCountStaysWithinOneAndMaxnumber() {
        creator c = Start(iPhoneGeneration.iPhone);
        Run(Plus);
        GameObject[] dice = game.Dice();
        // An iPhone allows four, so this Plus keeps both the count and the same dice; likewise a
        // Minus at 1 below.
        Run(Plus);
        Assert.Equal(4, c.number);
        Assert.Equal(dice, game.Dice());
        Run(Minus, Minus, Minus);
        dice = game.Dice();
        Run(Minus);
        Assert.Equal(1, c.number);
        Assert.Equal(dice, game.Dice());
    }

    [Fact]
    public void ShakingSwitchChangesTextSpeakerAndCue() {
        creator c = Start();
        // Clears what the start printed, so the checks below see only the switch's output.
        Said();
        Run(Shake);
        Assert.False(c.shaking);
        Assert.Equal("Shaking Off", Game.Text(c.shakeallowedtext));
        Assert.Contains("play speaker6", Said());
        Run("wait 1.9");
        Assert.DoesNotContain("play speaker3", Said());
        // The speaker3 cue for shaking off comes between 1.9 and 2.1 seconds after the switch.
        Run("wait 0.2");
        Assert.Contains("play speaker3", Said());
        // Turned on, then off again before its cue: only the second cue plays.
        Run(Shake);
        Assert.Equal("Shaking On", Game.Text(c.shakeallowedtext));
        Assert.Contains("play speaker5", Said());
        Run(Shake, "wait 2.1");
        string said = Said();
        Assert.DoesNotContain("play speaker7", said);
        Assert.Contains("play speaker3", said);
        // Turning shaking on cues speaker7; turning it off with bounce mode on cues speaker4.
        Run(Bounce, Shake, "wait 2.1");
        Assert.Contains("play speaker7", Said());
        Run(Shake, "wait 2.1");
        Assert.Contains("play speaker4", Said());
    }

    [Fact]
    public void BounceSwitchThrowsWithBounceMaterialAndBack() {
        creator c = Start();
        GameObject[] old = game.Dice();
        Said();
        // Bounce on: speaker1 at once, a new throw with the bounce material, and speaker4 about 2
        // seconds later.
        Run(Bounce);
        Assert.Equal("Bouncemode On", Game.Text(c.bouncetext));
        Assert.Contains("play speaker1", Said());
        Assert.All(old, d => Assert.True(d == null));
        GameObject[] dice = game.Dice();
        Assert.All(dice, d => Assert.Same(c.bounceMaterial, d.collider.material));
        Run("wait 2.1");
        Assert.Contains("play speaker4", Said());
        // Bounce off: speaker2, the same dice kept with their material switched back, then
        // speaker3 about 2 seconds later.
        Run(Bounce);
        Assert.Equal("Bouncemode Off", Game.Text(c.bouncetext));
        Assert.Contains("play speaker2", Said());
        Assert.Equal(dice, game.Dice());
        Assert.All(dice, d => Assert.Same(c.dieMaterial, d.collider.material));
        Run("wait 2.1");
        Assert.Contains("play speaker3", Said());
    }

    [Fact]
    public void QuickTiltPushesEveryDieAndTurnsAutoplayOff() {
        creator c = Start();
        Run("wait 1.5");
        // From rest, a one-frame change of 0.5 on both axes pushes every die along +x and +z,
        // turns autoplay off and resets the roll timer.
        Run("tilt 0.5 -0.5");
        Assert.All(game.Dice(), d => Assert.True(d.rigidbody.velocity.x > 2 && d.rigidbody.velocity.z > 2));
        Assert.False(c.autoplaymode);
        Assert.Equal(0, c.rolltimerrun);
        Assert.Equal(1, c.rolltimerstartedat);
    }

    [Fact]
    public void ASlowTiltOrShakingOffDoesNothing() {
        creator c = Start();
        // A change of 0.2 on each axis from rest leaves autoplay on and the dice unpushed.
        Run("wait 1.5", "tilt 0.2 0.2");
        Assert.True(c.autoplaymode);
        Assert.All(game.Dice(), d => Assert.Equal(0, d.rigidbody.velocity.x));
        // With shaking off, the change from 0.2 to 0.8 is ignored as well.
        Run(Shake, "tilt 0.8 0.8");
        Assert.True(c.autoplaymode);
        Assert.All(game.Dice(), d => Assert.Equal(0, d.rigidbody.velocity.x));
    }

    [Fact]
    public void DragAndPinchMoveTheCamera() {
        creator c = Start();
        // Drags move the camera the opposite way at 0.01 units a pixel: 100 pixels left takes x
        // from 0 to 1, and 50 pixels up takes y from 8 to 7.5 and z from -5 to -5.5.
        Run("drag 240 160 140 160");
        Assert.Equal(1, c.cam.transform.position.x, 3);
        Run("drag 240 160 240 210");
        Assert.Equal(7.5f, c.cam.transform.position.y, 3);
        Assert.Equal(-5.5f, c.cam.transform.position.z, 3);
        // Spreading two fingers from 100 to 200 pixels apart lowers the camera by 1, from 7.5 to
        // 6.5.
        Run("pinch 100 200");
        Assert.Equal(6.5f, c.cam.transform.position.y, 3);
        // A second finger comes and goes mid-drag: the drag goes on from where the first finger is.
        Fingers(Game.Finger(240, 160, TouchPhase.Began));
        Fingers(Game.Finger(200, 160, TouchPhase.Moved));
        Fingers(Game.Finger(200, 160, TouchPhase.Moved), Game.Finger(300, 160, TouchPhase.Began));
        Fingers(Game.Finger(190, 160, TouchPhase.Moved));
        Fingers(Game.Finger(180, 160, TouchPhase.Moved));
        Fingers();
        // Of the 60 pixels the first finger moves, from 240 to 180, only 50 count, so x goes from
        // 1 to 1.5.
        Assert.Equal(1.5f, c.cam.transform.position.x, 3);
    }

    /// <summary>
    /// Each call is one frame with exactly these touches; with none, the fingers are up.
    /// </summary>
    void Fingers(params Touch[] touches) { Input.touches = touches; Run("wait 0.02"); }

    [Fact]
    public void TheCameraStopsAtItsBounds() {
        creator c = Start();
        // A 400-pixel drag would move x by 4, but it stops between 3.8 and 3.9, and the game is
        // then in mode 2.
        Run("drag 400 160 0 160");
        Assert.InRange(c.cam.transform.position.x, 3.8f, 3.9f);
        Assert.Equal(2, c.gamemode);
        Run("drag 400 160 0 160");
        Assert.InRange(c.cam.transform.position.x, 4.5f, 4.6f);
        // Dragging 480 pixels right stops x between -0.2 and -0.1.
        Run("drag 0 160 480 160");
        Assert.InRange(c.cam.transform.position.x, -0.2f, -0.1f);
        // Spreading from 0 to 400 pixels apart would lower y by 4, from 8, but it stops between
        // 5.0 and 5.1.
        Run("pinch 0 400");
        Assert.InRange(c.cam.transform.position.y, 5.0f, 5.1f);
        // Two pinches closing from 400 to 0 raise y until it stops near 10.9.
        Run("pinch 400 0", "pinch 400 0");
        Assert.InRange(c.cam.transform.position.y, 10.86f, 10.96f);
        Run("drag 240 0 240 320");
        Assert.InRange(c.cam.transform.position.z, -7.0f, -6.9f);
    }

    [Fact]
    public void BackKeyQuitsOnAndroidAndLeavesFullScreenElsewhere() {
        Start();
        // On the iPhone platform the back key leaves full screen; on Android it asks the
        // application to quit, and full screen stays on.
        Run("back");
        Assert.False(Screen.fullScreen);
        Start(platform: RuntimePlatform.Android);
        Run("back");
        Assert.True(Application.quitRequested);
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void DiceLandMeetAndFallWithSounds() {
        Start();
        Run("wait 2");
        string said = Said();
        // Within two seconds the landing prints audio4 then S1, and dice meeting print audio1 or
        // audio2 then S2.
        Assert.Contains("play audio4\nS1", said);
        Assert.Matches("play audio[12]\nS2", said);
        // Past the side wall at x = 2.6, the die falls to the lower collider, which prints SO and
        // then audio4.
        game.Dice()[0].transform.position = new Vector3(10, 1, 0);
        Run("wait 1.5");
        Assert.Contains("SO\nplay audio4", Said());
    }

    [Fact]
    public void ShadowsFollowTheirDiceAndGoTheFrameAfter() {
        Start();
        Run("wait 0.5");
        foreach (shadowfollower s in Object.FindObjectsOfType(typeof(shadowfollower))) {
            Assert.Contains(s.followobj, game.Dice());
            // Each shadow follows one of the current dice, 0.21 units below it.
            Assert.Equal(s.followobj.transform.position.y - 0.21f, s.transform.position.y, 4);
        }
        Run(Board);
        // Right after the tap there are still three shadows, and one frame later every shadow
        // follows one of the new dice.
        Assert.Equal(3, Object.FindObjectsOfType(typeof(shadowfollower)).Length);
        Run("wait 0.02");
        Assert.All(Object.FindObjectsOfType(typeof(shadowfollower)), s => Assert.Contains(((shadowfollower) s).followobj, game.Dice()));
    }

    [Fact]
    public void ShakeStartsTheMoveBackTimerThatClearsLater() {
        creator c = Start();
        Run("wait 1", "tilt 0.5 0");
        // A shake at about 1 second sets the move-back timer to 1 and records 1 as its start; that
        // record is cleared to -1 between 0.9 and 1.1 seconds later.
        Assert.Equal(1, c.movebacktimerstartedat);
        Assert.Equal(1, c.movebacktimer);
        Run("wait 0.9");
        Assert.Equal(1, c.movebacktimerstartedat);
        Run("wait 0.2");
        Assert.Equal(-1, c.movebacktimerstartedat);
    }
}
