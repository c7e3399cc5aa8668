/*
 * Plays scene 1 through Program.Command, command by command as a player types them, then checks
 * the resulting GameManager1 fields, scene objects, camera and panel states and saved ints. The
 * constructor first clears saved ints and resets the statics that survive a scene load, then calls
 * Program.Begin. Every test therefore starts on a fresh scene, and its first acting command also
 * runs the opening frame. Do sends commands with their output left on the console, while Screen
 * captures the printed lines. PlayerPrefs, Time.timeScale and the engine's scene are shared
 * statics that each test builds on.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the level in the start's own scene, with the commands a player types.
public class GameTests
{
    /// <summary>
    /// Read from Program.game after Begin. A test that loads a new scene must read it again.
    /// </summary>
    GameManager1 game;

    public GameTests()
    {
        // Every saved int falls back to 0 until a prefs line or the game sets it, including
        // selectedcar, control and sound.
        PlayerPrefs.DeleteAll();
        // Statics that Start leaves alone, as Unity keeps them across scene loads.
        GameManager1.lvlno = 0;
        GameManager1.indicator = false;
        Program.Begin();
        game = Program.game;
    }

    static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Program.Command(command);
    }

    /// <summary>
    /// Console.Out is swapped for a StringWriter and restored in finally, so an exception cannot
    /// leave the output redirected.
    /// </summary>
    static string Screen(params string[] commands)
    {
        TextWriter output = Console.Out;
        StringWriter screen = new StringWriter();
        Console.SetOut(screen);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetOut(output);
        }
        return screen.ToString();
    }

    [Fact]
    public void StartShowsTheSavedCarAndPlacesTheFirstStop()
    {
        // The prefs lines run before any frame, so the opening frame's Start reads selectedcar 1,
        // control 2 and sound 0. "wait 0" then runs the opening frame and one trailing frame.
        Do("prefs selectedcar 1", "prefs control 2", "prefs sound 0", "wait 0");
        Assert.Same(game.vehicles[1], GameManager1.vehicle);
        Assert.True(game.vehicles[1].activeSelf);
        Assert.False(game.vehicles[0].activeSelf);
        // Control 2 is expected to pick accelerometer steering and not the steering wheel.
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);
        Assert.False(RCC_Settings.Instance.useSteeringWheelForSteering);
        // With sound 0 the sound object is off, while AudioListener.volume is still expected at 1
        // after Start.
        Assert.False(game.Soundobj.activeSelf);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(game.Levels[1].transform.position, game.thisstop.transform.position);
        Transform groups = game.thisstop.transform.GetChild(0);
        // Exactly one of the placed stop's two passenger groups is shown.
        Assert.NotEqual(groups.GetChild(0).gameObject.activeSelf, groups.GetChild(1).gameObject.activeSelf);
        // The clock is expected to start at 30 seconds, and Start is expected to set the level
        // coins to 0.
        Assert.Equal("00 : 30", game.TimeLap.text);
        Assert.Equal(0, PlayerPrefs.GetInt("lvlcoins", -1));
        Assert.True(game.RCCcam.activeSelf);
        // After two seconds the orbit camera gives way to the general camera of bus 1.
        Do("wait 2");
        Assert.False(game.RCCcam.activeSelf);
        Assert.True(game.generalcam[1].activeSelf);
    }

    [Fact]
    public void TheClockCountsDownAndStandsWhileTheCompletePanelIsUp()
    {
        // Ten seconds of frames take the clock from 00 : 30 to 00 : 20.
        Do("wait 10");
        Assert.Equal("00 : 20", game.TimeLap.text);
        PlayerPrefs.SetInt("lvlcoins", 40);
        // "waitend" is expected to end the level. The coins text then shows the level coins, and
        // the clock must not change over the next five seconds.
        Do("waitend", "wait 1");
        Assert.Equal("40", game.Coins.text);
        string clock = game.TimeLap.text;
        Do("wait 5");
        Assert.Equal(clock, game.TimeLap.text);
        // The timer shows whole minutes and seconds: 125.4 is 2 minutes 5.4 seconds, shown as 02 :
        // 05.
        game.UpdateLevelTimer(125.4f);
        Assert.Equal("02 : 05", game.TimeLap.text);
    }

    [Fact]
    public void TheDoorsHoldTheBusThenOpenAndClose()
    {
        RCC_UIController brake = game.brakes.GetComponent<RCC_UIController>();
        RCC_CarControllerV3 bus = game.vehicles[0].GetComponent<RCC_CarControllerV3>();
        Animator door = game.door[0].GetComponent<Animator>();
        // Waiting 2.1 seconds gets past the two-second opening camera. Then dooron 1 is expected
        // to show the door button and press the brake, and dooron 2 to undo both.
        Do("wait 2.1", "set dooron 1");
        Assert.True(game.doorbtn.activeSelf);
        Assert.True(brake.pressing);
        Assert.False(GameManager1.Laststop);
        Do("set dooron 2");
        Assert.False(game.doorbtn.activeSelf);
        Assert.False(brake.pressing);
        // The first Dooraction presses the brake and raises brakeTorque above 2000 at once, yet
        // the door opens only later. After 2.6 seconds the orbit camera, the open door, the
        // footsteps and getseat are all on.
        Do("Dooraction");
        Assert.True(brake.pressing);
        Assert.True(bus.brakeTorque > 2000);
        Assert.False(door.GetBool("open"));
        Do("wait 2.6");
        Assert.True(game.RCCcam.activeSelf);
        Assert.True(door.GetBool("open"));
        Assert.True(game.Footsteps.activeSelf);
        Assert.True(Passengerseatsystem1.getseat);
        // The second Dooraction closes at once, restores brakeTorque to 2000 and releases the
        // brake. The general camera is back after 1.1 seconds.
        Do("Dooraction");
        Assert.False(door.GetBool("open"));
        Assert.False(Passengerseatsystem1.getseat);
        Assert.Equal(2000, bus.brakeTorque);
        Assert.False(brake.pressing);
        Do("wait 1.1");
        Assert.False(game.RCCcam.activeSelf);
        Assert.True(game.generalcam[0].activeSelf);
    }

    [Fact]
    public void PassengersBoardAndTheNextStopIsPlaced()
    {
        Do("wait 2.1");
        // The next stop is drawn from the first two locations: both away from the bus.
        game.Levels[1].transform.position = new Vector3(-200, 0, 210);
        GameObject first = game.thisstop;
        Transform groups = first.transform.GetChild(0);
        // Counts the children of whichever group is shown, 2 or 3. Each shown passenger's Start
        // adds one to passengercount.
        int waiting = (groups.GetChild(0).gameObject.activeSelf ? groups.GetChild(0) : groups.GetChild(1)).childCount;
        Assert.Equal(waiting, GameManager1.passengercount);
        // "drive" places the bus at the stop and marks the trigger, "Dooraction" opens the doors,
        // and four seconds of frames let the passengers board.
        Do("drive", "Dooraction", "wait 4");
        // The stop is left once all but one of its passengers are in.
        Assert.Equal(waiting - 1, GameManager1.passengerin);
        // Each boarded passenger is expected to become a child of the bus, alongside its Playerorg
        // and door children.
        Assert.Equal(2 + GameManager1.passengerin, game.vehicles[0].transform.childCount);
        Assert.False(first.activeSelf);
        Assert.NotSame(first, game.thisstop);
        // The next stop is expected to be a new, shown object with its minimap item enabled. The
        // door button should be up, and the clock should read 00 : 52.
        Assert.Equal(1, game.currentstop);
        Assert.True(game.thisstop.GetComponent<bl_MiniMapItem>().enabled);
        Assert.True(game.doorbtn.activeSelf);
        Assert.Equal("00 : 52", game.TimeLap.text);
    }

    [Fact]
    public void PassengersOfAStopElsewhereDoNotBoard()
    {
        // Without "drive" the bus stays at the origin, while the stop's passengers stand about 210
        // units away along z, far beyond 10 units. The doors open, but nobody boards.
        Do("wait 2.1", "Dooraction", "wait 4");
        Assert.True(Passengerseatsystem1.getseat);
        Assert.Equal(0, GameManager1.passengerin);
        Assert.Equal(0, game.currentstop);
    }

    [Fact]
    public void ServingTheLastStopCompletesTheLevelOnce()
    {
        Do("prefs coins 1000", "wait 2.1");
        // Setting currentstop to totalstops before "drive" is expected to make this stop the last
        // one.
        game.currentstop = game.totalstops;
        Do("drive");
        Assert.True(GameManager1.Laststop);
        Do("Dooraction", "wait 4");
        // The complete panel is up after boarding. Two seconds later the saved coins have grown by
        // exactly the total shown on it.
        Assert.True(game.panels[1].activeSelf);
        Do("wait 2");
        Assert.Equal(1000 + int.Parse(game.totalrewardtxt.text), PlayerPrefs.GetInt("coins"));
        // The next level counts its first stop's passengers afresh.
        Do("Next");
        Assert.Equal(0, GameManager1.x);
    }

    [Fact]
    public void FinesAndCollisionsCostCoinsAndShowTheirPanel()
    {
        // Each fine or collision is expected to take 100 level coins, so the total goes from -100
        // to -200. The fine panel closes within 0.6 seconds and the collision panel within 1
        // second.
        Do("set fine true");
        Assert.Equal(-100, PlayerPrefs.GetInt("lvlcoins"));
        Assert.True(game.Finepannel.activeSelf);
        Do("wait 0.6");
        Assert.False(game.Finepannel.activeSelf);
        Do("set playercollision true");
        Assert.Equal(-200, PlayerPrefs.GetInt("lvlcoins"));
        Assert.True(game.collisionpannel.activeSelf);
        Do("wait 1");
        Assert.False(game.collisionpannel.activeSelf);
        // Two hits do not open the fail panel.
        Assert.False(game.panels[2].activeSelf);
    }

    [Fact]
    public void TheThirdHitFailsTheLevelWithTheLevelCoinsAsTotal()
    {
        // The third hit fails the level. No active object tagged Player remains, and the fail
        // total is the level coins, -300, which are taken off the saved 1000.
        Do("prefs coins 1000", "set fine true", "set fine true", "set playercollision true", "wait 2");
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.True(game.panels[2].activeSelf);
        Assert.Equal("-300", game.totalrewardtxt1.text);
        Assert.Equal(1000 - 300, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void PauseFreezesTheGameAndResumeUnfreezesIt()
    {
        // Pausing with sound 0 shows the pause panel and turns the music object on.
        Do("prefs sound 0", "Pause");
        Assert.True(game.panels[0].activeSelf);
        Assert.True(game.Musicobj.activeSelf);
        Do("wait 1.1");
        // Engine scales each frame by timeScale, so at 0 the clock stands still and Invokes and
        // coroutine waits stop too. The pause panel therefore closes only after Resume.
        Assert.Equal(0, Time.timeScale);
        string clock = game.TimeLap.text;
        Do("wait 3");
        Assert.Equal(clock, game.TimeLap.text);
        Do("Resume");
        Assert.Equal(1, Time.timeScale);
        Do("wait 1.1");
        Assert.False(game.panels[0].activeSelf);
        // After Resume the sound 0 setting applies again: the sound object is off and the volume
        // is 0.
        Assert.False(game.Soundobj.activeSelf);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndControls()
    {
        Image sound = game.Soundbtn.GetComponent<Image>();
        Image music = game.Musicbtn.GetComponent<Image>();
        // Each button toggles its saved int and its sprite. AudioListener.volume follows the sound
        // setting, 1 then 0, while Music only switches its own object.
        Do("prefs sound 0", "Setting", "wait 1.1");
        Assert.True(game.panels[3].activeSelf);
        Assert.Same(game.off, sound.overrideSprite);
        Assert.Same(game.on, music.overrideSprite);
        Do("Sound");
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.Same(game.on, sound.overrideSprite);
        Assert.True(game.Soundobj.activeSelf);
        Assert.Equal(1, AudioListener.volume);
        Do("Music");
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Same(game.off, music.overrideSprite);
        Assert.False(game.Musicobj.activeSelf);
        Assert.Equal(1, AudioListener.volume);
        Do("Sound");
        Assert.Equal(0, AudioListener.volume);
        // "ChangeController 2" is expected to save control 3, one above its argument, and switch
        // steering to the wheel.
        Do("ChangeController 2");
        Assert.Equal(3, PlayerPrefs.GetInt("control"));
        Assert.False(RCC_Settings.Instance.useAccelerometerForSteering);
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);
        Do("wait 1.1");
        Assert.False(game.panels[3].activeSelf);
    }

    [Fact]
    public void ChangeControllerOutsideZeroToTwoChangesNothing()
    {
        // An argument of 5 leaves control at 2, keeps steering as it was and leaves the settings
        // panel open.
        Do("prefs control 2", "Setting", "wait 1.1", "ChangeController 5", "wait 1.1");
        Assert.Equal(2, PlayerPrefs.GetInt("control"));
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);
        Assert.True(game.panels[3].activeSelf);
    }

    [Fact]
    public void AnExtraLifeComesWithAFinishedRewardedVideo()
    {
        // "set life true" is expected to hide the bus and open the life panel.
        Do("wait 2.1", "set life true");
        Assert.False(game.vehicles[0].activeSelf);
        Assert.True(game.panels[4].activeSelf);
        // With no finished video, videolife is expected to show the network error.
        Do("wait 1.1", "videolife");
        Assert.Equal("Error: Network Problem", game.lifeerror.text);
        // There is no ad network here: only a test lets a rewarded video finish.
        PlayerPrefs.SetInt("rewardvdo", 1);
        Do("wait 1.1");
        Assert.True(game.vehicles[0].activeSelf);
        Assert.False(game.panels[4].activeSelf);
    }

    [Fact]
    public void DiamondLifeTakesTwoHundredCoinsOnlyWhenThereAreEnough()
    {
        // With 150 coins, Diamondlife refuses and the coins are kept.
        Do("prefs coins 150", "set life true", "wait 1.1", "Diamondlife");
        Assert.Equal("Error: No enough cash!", game.lifeerror.text);
        Assert.Equal(150, PlayerPrefs.GetInt("coins"));
        // With 300 coins, Diamondlife takes 200, clears the error, closes the panel, releases the
        // brake and shows the bus again.
        Do("prefs coins 300", "Diamondlife", "wait 1.1");
        Assert.Equal(100, PlayerPrefs.GetInt("coins"));
        Assert.Equal("", game.lifeerror.text);
        Assert.False(game.panels[4].activeSelf);
        Assert.False(game.brakes.GetComponent<RCC_UIController>().pressing);
        Assert.True(game.vehicles[0].activeSelf);
    }

    [Fact]
    public void SkipLifeClosesThePanelThenFails()
    {
        // Skiplife is expected to close the life panel and to open the fail panel within 1.5
        // seconds.
        Do("set life true", "wait 1.1", "Skiplife", "wait 1.5");
        Assert.False(game.panels[4].activeSelf);
        Assert.True(game.panels[2].activeSelf);
    }

    [Fact]
    public void CompletingTheLevelCountsUpTheScoreAndUnlocksTheNext()
    {
        // "wait 0" runs the opening frame first, so Start has already set the level coins to 0
        // before the test writes 40.
        Do("prefs coins 1000", "wait 0");
        PlayerPrefs.SetInt("lvlcoins", 40);
        Do("waitend", "wait 3");
        Assert.True(game.panels[1].activeSelf);
        int total = PlayerPrefs.GetInt("coins") - 1000;
        // Level coins, about a second of time bonus and map 0's band of 1000 to 1499.
        Assert.InRange(total, 1040, 1540);
        // hold is expected to be true, and both result panels are expected to show the same coins
        // and total.
        Assert.True(game.hold);
        Assert.Equal("40", game.coinstxt.text);
        Assert.Equal("40", game.coinstxt1.text);
        Assert.Equal(game.TimeLap.text, game.timetxt.text);
        Assert.Equal(total.ToString(), game.totalrewardtxt.text);
        Assert.Equal(total.ToString(), game.totalrewardtxt1.text);
        // Completing level 0 is expected to raise both levelsel and map to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("levelsel"));
        Assert.Equal(1, PlayerPrefs.GetInt("map"));
    }

    [Theory]
    [InlineData(6, 6, 7)]
    [InlineData(3, 5, 5)]
    public void OnlyTheHighestLevelUnlocksAndOnlyAFifthAddsAMap(int level, int levelsel, int unlocked)
    {
        // Level 6 with levelsel 6 is expected to unlock level 7, and level 3 with levelsel 5 to
        // leave 5. Neither adds a map.
        GameManager1.lvlno = level;
        Do("prefs levelsel " + levelsel, "waitend", "wait 1");
        Assert.Equal(unlocked, PlayerPrefs.GetInt("levelsel"));
        Assert.Equal(0, PlayerPrefs.GetInt("map"));
    }

    [Fact]
    public void NextRestartAndHomeLoadTheirScenes()
    {
        // "Next" from the paused game is expected to raise lvlno to 1, reload scene 1 with a new
        // manager, set timeScale back to 1 and clear anytri.
        Do("set anytri true", "Pause", "wait 1.1", "Next");
        Assert.Equal(1, GameManager1.lvlno);
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotSame(game, Program.game);
        Assert.Equal(1, Time.timeScale);
        Assert.False(GameManager1.anytri);
        game = Program.game;
        // Restarting with the doors open also builds a new manager.
        Do("set anytri true", "wait 2.1", "Dooraction", "wait 2.6", "Restart");
        Assert.NotSame(game, Program.game);
        Assert.False(GameManager1.anytri);
        // The doors of the level left behind are not open in the new one.
        Assert.False(Passengerseatsystem1.getseat);
        // Home loads scene 0, which Program reports as the main menu. The cleared scene leaves no
        // Playerorg object behind.
        Assert.Contains("main menu", Screen("Home"));
        Assert.Equal(0, Application.loadedLevel);
        Assert.Null(GameObject.FindWithTag("Playerorg"));
    }

    [Fact]
    public void NextStopsAtLevelNinetyNine()
    {
        // Level 99 is expected to stay 99 after "Next".
        Do("set lvlno 99", "Next");
        Assert.Equal(99, GameManager1.lvlno);
    }

    [Fact]
    public void TheCameraButtonSwitchesGeneralAndDrive()
    {
        // After the opening camera, each press is expected to switch bus 0 between its drive and
        // general cameras.
        Do("wait 2.1", "changecamerabutton");
        Assert.True(game.drivecam[0].activeSelf);
        Assert.False(game.generalcam[0].activeSelf);
        Do("changecamerabutton");
        Assert.True(game.generalcam[0].activeSelf);
        Assert.False(game.drivecam[0].activeSelf);
    }

    [Fact]
    public void HornIndicatorAndAnyTrigger()
    {
        // Horn is expected to show its object, the indicator field drives the indicator sound's
        // object, and anytri is expected to hide Disablecontrol.
        Do("horn");
        Assert.True(game.Horn.activeSelf);
        Do("set indicator true");
        Assert.True(game.indicatorsound.activeSelf);
        Do("set indicator false");
        Assert.False(game.indicatorsound.activeSelf);
        Do("set anytri true");
        Assert.False(game.Disablecontrol.activeSelf);
    }

    [Fact]
    public void ABadCommandIsAnErrorAndTheRunGoesOn()
    {
        // "bogus" is unknown, "wait" lacks its seconds and rewardvdo is not in the saved list, so
        // each prints one error line. Only "set fine true" prints a screen line.
        string[] lines = Screen("bogus", "wait", "prefs rewardvdo 1", "set fine true").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4, lines.Length);
        Assert.All(lines[..3], line => Assert.StartsWith("error:", line));
        // The rejected prefs line wrote nothing.
        Assert.Equal(0, PlayerPrefs.GetInt("rewardvdo"));
        // The opening frame ran with "bogus" before its error, so only two frames have passed and
        // the clock still reads 30.
        Assert.StartsWith("clock 00 : 30 | coins -100 | panels fine | camera orbit", lines[3]);
    }
}
