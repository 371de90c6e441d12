/*
 * Plays the Shop scene and checks the trail buttons' sprites and numbers, picking unlocked trails,
 * unlocking in order through the reward prompt, the button-sequence code and leaving by cutting
 * the back ragdoll. Each test starts with its own unlocked trails and current trail in the prefs,
 * presses buttons through Select and Program calls, and then reads the buttons and the prefs file.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class ShopTests : SceneTest
{
    /// <summary>
    /// The sprite name and the number text of trail button n; a locked button's number text is
    /// empty.
    /// </summary>
    static string Sprite(int trail) => Find("TrailButton" + trail).GetComponent<Image>().sprite.name;

    static string Number(int trail) => Find("TrailButton" + trail).GetComponentInChildren<Text>().text;

    /// <summary>
    /// Presses each trail button in turn by calling selectButton with its number as a string.
    /// </summary>
    static void Select(params int[] trails)
    {
        foreach (int trail in trails) Program.Call("selectButton", trail.ToString());
    }

    [Fact]
    public void ButtonsShowActiveUnlockedAndLockedTrails()
    {
        Start("Shop", "trail1=1", "trail2=1", "currentTrail=2");
        Assert.Equal(("unlocked", "01"), (Sprite(1), Number(1)));
        Assert.Equal(("active", "02"), (Sprite(2), Number(2)));
        Assert.Equal(("locked", ""), (Sprite(3), Number(3)));
    }

    [Fact]
    public void SelectingAnUnlockedTrailMakesItCurrentAndSwitchesTheBlade()
    {
        Start("Shop", "trail1=1", "trail3=1", "currentTrail=1");
        Select(3);
        Assert.Equal(3, Saved("currentTrail"));
        Assert.Equal(("unlocked", "active"), (Sprite(1), Sprite(3)));
        // Any swipe now draws with the selected trail, so a Trail3 clone must appear.
        Program.Swipe(300, 900, 400, 900);
        Assert.NotNull(Find("Trail3(Clone)"));
    }

    [Fact]
    public void LockedTrailsUnlockInOrderThroughThePrompt()
    {
        Start("Shop", "trail1=1", "trail3=1", "currentTrail=1");
        Select(5);
        // With trail 4 still locked, choosing trail 5 warns about 04; any swipe then closes the
        // warning.
        Assert.Equal("Unlock blade 04 first!", TextOf("Warning"));
        Program.Swipe(300, 900);
        Assert.Null(Find("Warning"));
        // Trail 2 is the lowest locked trail, so choosing it opens the reward prompt.
        Select(2);
        Assert.NotNull(Find("RewardPrompt"));
        Select(3);
        Program.Call("lockAll", null);
        Assert.Equal(("active", "unlocked"), (Sprite(1), Sprite(3)));
        // Declining the ad closes the prompt and leaves trail 2 locked in the prefs.
        Program.Call("dontWatchAd", null);
        Assert.Null(Find("RewardPrompt"));
        Assert.Equal(0, Saved("trail2"));
    }

    [Fact]
    public void FinishedRewardAdUnlocksAndSelectsTheTrail()
    {
        Start("Shop", "trail1=1", "currentTrail=1");
        Select(2);
        Program.Call("watchRewardAd", null);
        Assert.Null(Find("RewardPrompt"));
        Assert.Equal((1, 2), (Saved("trail2"), Saved("currentTrail")));
        Assert.Equal(("unlocked", "active"), (Sprite(1), Sprite(2)));
    }

    [Fact]
    public void SkippedOrOfflineRewardAdLeavesThePromptOpen()
    {
        Start("Shop", "trail1=1", "currentTrail=1");
        Select(2);
        Advertisement.result = ShowResult.Skipped;
        Program.Call("watchRewardAd", null);
        Assert.NotNull(Find("RewardPrompt"));
        // Offline, the same call changes the prompt text and still leaves trail 2 locked.
        Application.internetReachability = NetworkReachability.NotReachable;
        Program.Call("watchRewardAd", null);
        Assert.Equal("No connection", TextOf("PromptText"));
        Assert.Equal(0, Saved("trail2"));
    }

    [Fact]
    public void CodeUnlocksAllOnceAndOnlyInOrder()
    {
        Start("Shop", "trail1=1", "currentTrail=1");
        // Pressing 8, 16, 8, 16, 24, 24, 8, 16, 24 unlocks nothing. The order 8, 8, 16, 16, 24,
        // 24, 8, 16, 24 unlocks all 24 trails, numbered "01" to "24".
        Select(8, 16, 8, 16, 24, 24, 8, 16, 24);
        Assert.Equal(0, Saved("trail24"));
        Start("Shop", "trail1=1", "currentTrail=1");
        Select(8, 8, 16, 16, 24, 24, 8, 16, 24);
        Assert.All(Enumerable.Range(1, 24), i => Assert.Equal(i.ToString("00"), Number(i)));
        Assert.Equal(1, Saved("trail24"));
        // After lockAll the same order must not unlock again, while unlockAll still does.
        Program.Call("lockAll", null);
        Select(8, 8, 16, 16, 24, 24, 8, 16, 24);
        Assert.Equal(0, Saved("trail24"));
        Program.Call("unlockAll", null);
        Assert.Equal(1, Saved("trail24"));
    }

    [Fact]
    public void CuttingTheBackRagdollDropsThePartAndLoadsTheMenu()
    {
        Start("Shop");
        GameObject arm = Part("BackRagdoll", "LeftArm");
        Cut(arm);
        // The cut arm is expected to become a dynamic body so that it falls, and Menu must load
        // once within two seconds.
        Assert.Equal(RigidbodyType2D.Dynamic, arm.GetComponent<Rigidbody2D>().bodyType);
        Program.Wait(2);
        Assert.Equal(1, Lines("scene Menu"));
    }
}
