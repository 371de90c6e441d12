/*
 * Plays the Menu scene and checks the first-run prefs, the idle and tap hand tutorial, the audio
 * toggle saved across a reload, and cutting the menu ragdolls to load their scenes. Each test uses
 * SceneTest's Start, swipes and Program calls, then reads the scene, the output lines and the
 * prefs file.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void FirstRunUnlocksAndSelectsTrailOne()
    {
        Start("Menu");
        // Saved reopens the prefs file, so the prefs must be written out first.
        PlayerPrefs.Save();
        Assert.Equal(1, Saved("trail1"));
        Assert.Equal(1, Saved("currentTrail"));
        Assert.Equal(1, Saved("firstRun"));
    }

    [Fact]
    public void HandTutorialStartsOnceAfterSevenIdleSeconds()
    {
        Start("Menu");
        // The tutorial is expected between 6.9 and 7.1 idle seconds. After SelfDestruct it must
        // not come back on its own within the next 8 seconds.
        Program.Wait(6.9f);
        Assert.Null(Find("HandTutorial(Clone)"));
        Program.Wait(0.2f);
        Assert.NotNull(Find("HandTutorial(Clone)"));
        Program.Call("SelfDestruct", null);
        Assert.Null(Find("HandTutorial(Clone)"));
        Program.Wait(8);
        Assert.Null(Find("HandTutorial(Clone)"));
    }

    [Fact]
    public void TapWithinTenPixelsPlaysTheTutorialADragDoesNot()
    {
        Start("Menu");
        // A 40 px drag must not start the tutorial, but a 5 px tap must. A tap during the tutorial
        // must not add a second one, and a tap after SelfDestruct starts it again.
        Program.Swipe(300, 1000, 340, 1000);
        Assert.Null(Find("HandTutorial(Clone)"));
        Program.Swipe(300, 1000, 305, 1000);
        Assert.NotNull(Find("HandTutorial(Clone)"));
        Program.Swipe(300, 1000);
        Assert.Equal(1, Count("HandTutorial(Clone)"));
        Program.Call("SelfDestruct", null);
        Program.Swipe(300, 1000);
        Assert.NotNull(Find("HandTutorial(Clone)"));
    }

    [Fact]
    public void AudioButtonTogglesAndSavesSound()
    {
        Start("Menu");
        Image button = Find("Audio").GetComponent<Image>();
        Assert.Equal("audioOff", button.sprite.name);
        Program.Call("toggleAudio", null);
        Assert.Equal("audioOn", button.sprite.name);
        Assert.Equal(1, Saved("sfx"));
        // Reloading the scene checks that the button's sprite comes from the saved sfx pref.
        Engine.Load("Menu");
        Engine.Frame();
        Assert.Equal("audioOn", Find("Audio").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void CuttingAMenuRagdollDropsThePartAndLoadsItsSceneOnce()
    {
        Start("Menu", "sfx=1");
        Program.Swipe(360, 900, 360, 100);
        Assert.DoesNotContain("sound", Output);
        Transform head = Part("PlayRagdoll", "Head").transform;
        float y = head.position.y;
        Cut(head.gameObject);
        // Cutting a second part of the same ragdoll must still give a single "scene Game" line two
        // seconds later.
        Cut(Part("PlayRagdoll", "LeftArm"));
        Assert.Contains("sound Torso", Output);
        Program.Wait(1.2f);
        Assert.True(head.position.y < y);
        Program.Wait(0.8f);
        Assert.Equal(1, Lines("scene Game"));

        Start("Menu");
        Cut(Part("ShopRagdoll", "Head"));
        Program.Wait(2);
        Assert.Equal(1, Lines("scene Shop"));
    }
}
