/*
 * Drives the game end to end through xUnit by feeding text commands to Commands.Run and then
 * checking UI visibility, transforms, saved PlayerPrefs and the GameManager state. xUnit builds a
 * new GameTests for each test, so every test gets its own empty prefs file and a freshly loaded
 * scene 0 from the constructor. The helpers read UI elements from Scenes.ui, find active objects
 * by name in Host.objects, and read cell heights and the progress bar of the crate in use. Several
 * tests reload a scene with Host.Load partway through and rely on prefs persisting in the same
 * file.
 */
using System;
using System.IO;
using System.Linq;
using ElvoDex;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        // A fresh temp file per test keeps a saved LEVEL or unlock from leaking between tests,
        // while a reload within one test still sees them.
        PlayerPrefs.path = Path.GetTempFileName();
        Scenes.Register();
        Host.Load(0);
        // Every Host.Load in these tests is followed by this same command before anything is
        // checked.
        Run("release");
    }

    /// <summary>
    /// Lines run strictly in order; an exception from one line stops the rest and fails the test.
    /// </summary>
    private static void Run(params string[] lines) => Array.ForEach(lines, Commands.Run);
    /// <summary>
    /// Uses activeInHierarchy, so an element under a hidden panel counts as not shown even if its
    /// own flag is on.
    /// </summary>
    private static bool Shown(string name) => Scenes.ui[name].gameObject.activeInHierarchy;
    /// <summary>
    /// Only active objects match and the first in Host.objects order wins; if none matches, First
    /// throws and the test fails.
    /// </summary>
    private static T Find<T>(string name) => Host.objects.First(g => g.activeInHierarchy && g.name == name).GetComponent<T>();
    private static float Progress => UIManager.instance.GetProgressBarValue();
    /// <summary>
    /// eulerAngles reports 0..360, so a tray tilted back 30 degrees reads 330 and 330 - 360 gives
    /// -30.
    /// </summary>
    private static float Tilt(string tray) => Find<Transform>(tray).rotation.eulerAngles.x - 360;
    /// <summary>
    /// Takes the top point of cell (x, z) in the crate in use and reads the height of the closest
    /// grid element, which the tests expect to rise by one per item set there.
    /// </summary>
    private static int CellHeight(int x, int z) => Commands.CrateInUse().GetClosestGridElement(Commands.CellTop(Commands.CrateInUse(), x, z)).heightValue;
    /// <summary>
    /// Distance tolerance is 0.01 world units; the message prints both vectors with two decimals.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");

    // Enters level 1 with crate 1 in use and tray 1 selected.
    private static void StartFilling()
    {
        // The half-second wait lets the crate finish moving, since a crate still moving is in
        // MovingBasket rather than FillingBasket.
        Run("click start", "click level 1", "wait 0.1", "tap crate 1", "wait 0.5", "tap tray 1");
    }

    private static void SelectTray2()
    {
        // An 800-pixel leftward drag hits the scroll limit of x = -5, which brings tray 2, laid
        // out 5 units right of tray 1, to where tray 1 stood.
        Run("press 900 300", "move 100 300", "wait 2", "release", "tap tray 2");
    }

    [Fact]
    public void MenuOpensWithLocksAndHandsTheStoreButtonsOverLater()
    {
        Assert.True(Shown("main panel"));
        Assert.False(Shown("level panel"));
        // The level panel is hidden here, so Shown would be false; activeSelf checks the lock
        // objects' own flags.
        Assert.True(Scenes.ui["lock 7"].gameObject.activeSelf && Scenes.ui["lock 8"].gameObject.activeSelf);
        Assert.False(Shown("more"));
        Run("wait 0.5");
        Assert.True(Shown("more") && Shown("privacy") && Shown("contact"));
    }

    [Fact]
    public void StartShowsTheLevelPanelAndBackTheMainPanel()
    {
        Run("click start");
        Assert.True(Shown("level panel"));
        Assert.False(Shown("main panel"));
        Run("click back");
        Assert.True(Shown("main panel"));
        Assert.False(Shown("level panel"));
    }

    [Fact]
    public void ChoosingALevelSavesItAndLoadsTheGameAtIt()
    {
        Run("click start", "click level 2", "wait 0.1");
        // The level 2 button stores index 1, so saved levels are zero-based.
        Assert.Equal(1, PlayerPrefs.GetInt("LEVEL"));
        Assert.Equal("level B", Find<Transform>("levels").GetChild(0).name);
    }

    [Fact]
    public void ALockedLevelUnlocksAfterItsVideoAndStaysUnlockedAfterARestart()
    {
        Run("click start", "click level 7");
        // The first click on a locked level only removes its lock and leaves the level panel open;
        // the second click loads it.
        Assert.False(Shown("lock 7"));
        Assert.True(Shown("level panel"));
        Run("click level 7", "wait 0.1");
        Assert.Equal(6, PlayerPrefs.GetInt("LEVEL"));
        // Index 6 building level A, with index 3 building level B in a later test, fits two
        // layouts alternating by index.
        Assert.Equal("level A", Find<Transform>("levels").GetChild(0).name);

        // Reloading the menu with the same prefs file shows the unlock and the saved level were
        // persisted.
        Host.Load(0);
        Run("release", "click start");
        Assert.False(Shown("lock 7"));
        Assert.True(Shown("lock 8"));
        Assert.Equal(6, PlayerPrefs.GetInt("LEVEL"));
    }

    [Fact]
    public void AFreshInstallBuildsTheFirstLevelAndLaterLevelsWrapAround()
    {
        Host.Load(1);
        Run("release");
        Assert.Equal("level A", Find<Transform>("levels").GetChild(0).name);
        PlayerPrefs.SetInt("LEVEL", 3);
        Host.Load(1);
        Run("release");
        Assert.Equal("level B", Find<Transform>("levels").GetChild(0).name);
    }

    [Fact]
    public void TappingACrateSendsItToTheInUseSpotOpaque()
    {
        Run("click start", "click level 1", "wait 0.1", "tap crate 1");
        Assert.Equal(GameState.MovingBasket, GameManager.instance.GetGameState());
        Assert.False(Shown("validate"));
        Run("wait 0.5");
        Basket crate = Find<Basket>("crate 1");
        AssertNear(new Vector3(0, 0, 5), crate.transform.position);
        Assert.Equal("opaque plastic", crate.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].name);
        Assert.Equal(GameState.FillingBasket, GameManager.instance.GetGameState());
        Assert.True(Shown("validate") && Shown("remove"));
    }

    [Fact]
    public void ADragScrollsTheTraysAndATapSelectsOne()
    {
        Run("click start", "click level 1");
        // Moving the trays before the level finishes loading checks that selecting a tray leaves
        // their position alone.
        Host.objects.First(g => g.name == "trays").transform.position = new Vector3(0, -1, 0);
        Run("wait 0.1", "tap tray 1", "wait 0.4");
        Assert.Equal(-30, Tilt("tray 1"), 1);
        AssertNear(new Vector3(0, -1, 0), Find<Transform>("trays").position);
        Run("press 900 300", "move 800 300", "wait 2", "release");
        // The drag covers 100 pixels, and at 20/1080 world units per pixel the trays expect x of
        // about -1.85.
        Assert.Equal(-100 * 20f / 1080, Find<Transform>("trays").position.x, 2);
        Assert.Equal(-1, Find<Transform>("trays").position.y, 2);
        Run("tap tray 2", "wait 0.4");
        Assert.Equal(-30, Tilt("tray 2"), 1);
        // Selecting tray 2 returns tray 1 to its resting tilt of -10.
        Assert.Equal(-10, Tilt("tray 1"), 1);
    }

    [Fact]
    public void TheScrollStaysWithinTheTraysAndOnlyInTheBottomThird()
    {
        Run("click start", "click level 1", "wait 0.1", "press 900 300", "move 100 300", "wait 3", "release");
        Assert.Equal(-5, Find<Transform>("trays").position.x, 2);
        Run("press 100 300", "move 1000 300", "wait 3", "release");
        Assert.Equal(0, Find<Transform>("trays").position.x, 2);
        Run("press 900 1000", "move 100 1000", "wait 1", "release");
        // The same drag made at y 1000 must leave the trays where they are.
        Assert.Equal(0, Find<Transform>("trays").position.x, 2);
    }

    [Fact]
    public void ALongPressDoesNotSelectATray()
    {
        // Holding the press for half a second before release must not count as a tap.
        Run("click start", "click level 1", "wait 0.1", "press tray 1", "wait 0.5", "release", "wait 0.4");
        Assert.Equal(-10, Tilt("tray 1"), 1);
    }

    [Fact]
    public void TappingTheCrateSetsTheNextItemsStackedAndRaisesTheProgress()
    {
        StartFilling();
        Run("tap cell 3 0");
        PlaceableObject first = Find<PlaceableObject>("item 1.1");
        Assert.True(first.IsSet());
        Assert.Equal(1, CellHeight(3, 0));
        // 1 - (3/4 + 1) / 2 = 0.125 is the progress expected after one item.
        Assert.Equal(1 - (3 / 4f + 1) / 2, Progress, 3);
        Run("tap cell 3 0");
        Assert.Equal(2, CellHeight(3, 0));
        // The second item must sit one crate-up unit above the first.
        AssertNear(first.transform.position + Commands.CrateInUse().transform.up, Find<Transform>("item 1.2").position);
        Run("tap cell 3 0");
        Assert.False(Find<PlaceableObject>("item 1.3").IsSet());
        // A third item on the same cell is refused and the height stays at 2.
        Assert.Equal(2, CellHeight(3, 0));
    }

    [Fact]
    public void AnItemLeavingTheCrateOrOverlappingAnotherIsRefused()
    {
        StartFilling();
        Run("tap cell 2 0");
        SelectTray2();
        Run("tap cell 0 0", "tap cell 1 0");
        // Item 2.1 is refused at cells 0 0 and 1 0 and only set at 1 1.
        Assert.False(Find<PlaceableObject>("item 2.1").IsSet());
        Run("tap cell 1 1");
        Assert.True(Find<PlaceableObject>("item 2.1").IsSet());
    }

    [Fact]
    public void APressSetsOneItemPerCell()
    {
        StartFilling();
        // Dragging back onto cell 0 0 must not add a second item there; only the next tap does.
        Run("press cell 0 0", "wait 0.2", "move cell 1 0", "move cell 0 0", "release");
        Assert.Equal(1, CellHeight(0, 0));
        Assert.Equal(1, CellHeight(1, 0));
        Run("tap cell 0 0");
        Assert.Equal(2, CellHeight(0, 0));
    }

    [Fact]
    public void RemovingModeShakesTheItemsAndSendsATappedOneBack()
    {
        StartFilling();
        Run("tap cell 3 0", "tap cell 2 0", "click remove", "wait 0.1");
        Transform kept = Find<Transform>("item 1.2");
        // Testing the sine of the z angle avoids the 0/360 wrap of localEulerAngles while still
        // detecting a tilt.
        Assert.True(Math.Abs(Math.Sin(kept.localEulerAngles.z * Math.PI / 180)) > 1e-4);
        Run("tap item 1.1");
        // A removed item is back under its tray, two levels up from the item.
        Assert.Equal("tray 1", Find<Transform>("item 1.1").parent.parent.name);
        Assert.Equal(0, CellHeight(3, 0));
        // With item 1.2 still set, progress drops back to the one-item value.
        Assert.Equal(1 - (3 / 4f + 1) / 2, Progress, 3);
        Run("click remove", "wait 0.1");
        Assert.True(Math.Abs(Math.Sin(kept.localEulerAngles.z * Math.PI / 180)) < 1e-4);
    }

    [Fact]
    public void RemovalTakesOnlySetItemsAndOnlyWhileFilling()
    {
        StartFilling();
        Run("tap cell 3 0", "click remove", "tap item 1.2");
        Assert.Equal("tray 1", Find<Transform>("item 1.2").parent.parent.name);
        Run("click validate");
        // Called directly because the remove button is hidden after validating; a tap must then
        // leave the item set.
        GameManager.instance.RemovePlaceableObjectButtonCallback();
        Run("tap item 1.1");
        Assert.True(Find<PlaceableObject>("item 1.1").IsSet());
    }

    [Fact]
    public void ValidateSendsTheCrateBackTransparentAndAnotherCanBeTaken()
    {
        StartFilling();
        Run("click validate");
        Assert.False(Shown("validate") || Shown("remove"));
        Run("wait 0.5");
        Basket crate = Find<Basket>("crate 1");
        AssertNear(new Vector3(-2.5f, 2, 16), crate.transform.position);
        Assert.Equal("transparent plastic", crate.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].name);
        Run("tap crate 2", "wait 0.5");
        AssertNear(new Vector3(0, 0, 5), Find<Transform>("crate 2").position);
    }

    [Fact]
    public void TheNextLevelButtonFollowsTheProgressAndLeadsToTheNextLevel()
    {
        StartFilling();
        Run("tap cell 3 0", "tap cell 3 1", "tap cell 3 0", "tap cell 3 1");
        SelectTray2();
        Run("tap cell 1 0");
        // Five items set give 0.75, still short of showing the next level button.
        Assert.Equal(0.75f, Progress, 3);
        Assert.False(Shown("next level"));
        Run("tap cell 1 1");
        Assert.True(Shown("next level"));
        Run("click remove", "tap item 2.2");
        // Removing an item drops the progress below full again and hides the button.
        Assert.False(Shown("next level"));
        Run("click remove", "tap cell 1 1", "click next level");
        Assert.True(Shown("next"));
        Assert.False(UIManager.IsGame());
        Run("wait 0.5", "tap crate 2", "wait 0.5");
        // After the next level button, crate 1 is back at its spot and tapping crate 2 no longer
        // moves it.
        AssertNear(new Vector3(-2.5f, 2, 16), Find<Transform>("crate 1").position);
        AssertNear(new Vector3(2.5f, 2, 16), Find<Transform>("crate 2").position);
        Run("click next", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("LEVEL"));
        Assert.Equal("level B", Find<Transform>("levels").GetChild(0).name);
    }

    [Fact]
    public void TheSkyFollowsItsTarget()
    {
        Host.Load(1);
        // The camera is moved before the release command, so the sky's position shows it follows
        // the camera.
        Camera.main.transform.position = new Vector3(1, 2, 3);
        Run("release");
        AssertNear(new Vector3(1, 2, 3), Find<Transform>("Sky").position);
    }

    [Fact]
    public void PlusOneParticlesPlayWhereAsked()
    {
        Host.Load(1);
        Run("release");
        PlusOneParticleSystem.PlayPlusOneParticles(new Vector3(1, 2, 3));
        ParticleSystem particles = Find<ParticleSystem>("plus one particles");
        AssertNear(new Vector3(1, 2, 3), particles.transform.position);
        Assert.True(particles.isPlaying);
    }

    [Fact]
    public void TheTraysAreLaidOutFiveApart()
    {
        Host.Load(1);
        Run("release", "release");
        // Trays are expected exactly 5 units apart in x, within three decimals.
        Assert.Equal(5, Find<Transform>("tray 2").position.x - Find<Transform>("tray 1").position.x, 3);
    }
}
