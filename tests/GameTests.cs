/*
 * Plays the Game scene through SceneTest's helpers and checks waves, cutting and scoring, lives,
 * the second-chance panel, saved high scores and scene loading. Each test starts the scene with
 * its own prefs and then moves time forward with Program.Wait, Until or swipes. It reads results
 * from the Game script's fields, the texts and clone counts in the scene, the output lines and the
 * prefs file.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class GameTests : SceneTest
{
    /// <summary>
    /// Looked up again on every use, so it always gives the first Game component in the current
    /// scene.
    /// </summary>
    Game game => Script<Game>();

    [Fact]
    public void StartShowsBestAndLivesThenWavesThrowRagdollsUp()
    {
        Start("Game", "highScore=12");
        Assert.Equal("Best: 12", TextOf("Best"));
        Assert.Equal(2, Count("Life(Clone)"));
        Program.Wait(1);
        Assert.Contains("wave 1 starting", Output);
        Until(() => Count("Ragdoll(Clone)") > 0);
        Transform ragdoll = Find("Ragdoll(Clone)").transform, torso = ragdoll.Find("Torso");
        // A ragdoll is expected to start at y = -6.5 with a horizontal scale from 0.1 to 0.149,
        // and to rise above y = -3 within half a second.
        Assert.Equal(-6.5f, ragdoll.position.y);
        Assert.InRange(ragdoll.localScale.x, 0.1f, 0.149f);
        Program.Wait(0.5f);
        Assert.True(torso.position.y > -3);
        // The head must stay 3.2 figure units from the torso, scaled by the ragdoll, to three
        // decimal places; this shows that the hinged head moves with the torso as it flies.
        Assert.Equal(3.2f * ragdoll.localScale.x, Vector3.Distance(torso.position, torso.Find("Head").position), 3);
    }

    [Fact]
    public void FastSwipeCutsAPartForPointsWithSoundSlowSwipeDoesNot()
    {
        Start("Game", "sfx=1");
        GameObject arm = Part(Next(), "LeftArm");
        Engine.Frame();
        Vector3 p = OnScreen(arm.transform.position);
        // The first swipe is a single-point tap. The second has 21 points 4 px apart, running from
        // 40 px below the arm to 40 px above it. The test expects neither swipe to score.
        Program.Swipe(p.x, p.y);
        Program.Swipe(Enumerable.Range(0, 21).SelectMany(i => new[] { p.x, p.y - 40 + 4 * i }).ToArray());
        Assert.Equal(0, game.score);
        Cut(arm);
        Assert.Equal("Score: 5", TextOf("Score"));
        Assert.Equal("+5", TextOf("Points(Clone)"));
        Assert.Contains("sound Torso", Output);
        // The test expects one Trail1 clone per swipe so far: the tap, the slow swipe and the cut.
        Assert.Equal(3, Count("Trail1(Clone)"));
        Program.Wait(0.5f);
        // Half a second after the cut, the freed arm must have fallen more than one unit below its
        // torso.
        Assert.True(arm.transform.position.y < arm.transform.parent.position.y - 1);
    }

    [Fact]
    public void BladeTouchingAPartCutsItWhereTheSwipeLineMisses()
    {
        Start("Game");
        Ragdoll ragdoll = Next();
        Engine.Frame();
        // A point 1.2 head units above the head, taken in screen pixels; the 48 px swipe passes 2
        // px above it, so only the blade's body can reach the head.
        Vector3 top = OnScreen(Part(ragdoll, "Head").transform.TransformPoint(new Vector3(0, 1.2f, 0)));
        Program.Swipe(top.x - 24, top.y + 2, top.x + 24, top.y + 2);
        Assert.False(ragdoll.head);
    }

    [Fact]
    public void HeadScoresHeadshotOnlyWhenCutFirst()
    {
        Start("Game");
        Ragdoll first = Next(), second = Next();
        // A head cut first gives 15. The second ragdoll's head, cut after a leg, adds only 5, so
        // the total is 15 + 5 + 5 = 25 and no headshot text appears.
        Cut(Part(first, "Head"));
        Assert.Equal(15, game.score);
        Assert.Equal("HEADSHOT", TextOf("Headshot(Clone)"));
        // Removes the first headshot text so that the later count of zero tests only the second
        // head.
        Program.Call("selfDestruct", null);
        Cut(Part(second, "RightLeg"));
        Cut(Part(second, "Head"));
        Assert.Equal(25, game.score);
        Assert.Equal(0, Count("Headshot(Clone)"));
    }

    [Fact]
    public void LastPartWithin20FramesIsSliceAndDiceLaterDestruction()
    {
        Start("Game");
        Ragdoll fast = Next(), slow = Next();
        CutAll(fast);
        // The expected sum reads as head 15, three parts at 5 each and 45 for the last part; the
        // slow ragdoll ends with 25 instead, giving 75 + 55 = 130.
        Assert.Equal(15 + 5 + 5 + 5 + 45, game.score);
        Assert.Equal(1, Count("SliceDice(Clone)"));
        Assert.True(fast.torsoObject.GetComponent<Collider2D>().isTrigger);
        foreach (string part in new[] { "Head", "LeftArm", "RightArm", "LeftLeg", "RightLeg" }) Cut(Part(slow, part));
        Assert.Equal(75 + 15 + 5 + 5 + 5 + 25, game.score);
        Assert.Equal(1, Count("Destruction(Clone)"));
        Assert.Equal(0, Count("SliceDice(Clone)"));
        // Two fully cut ragdolls in a row leave the combo at 2.
        Assert.Equal(2, game.combo);
    }

    [Fact]
    public void EveryFifthFullCutShowsComboAndPaysTenTimesIt()
    {
        Start("Game");
        for (int i = 0; i < 5; i++) CutAll(Next());
        Assert.Equal("COMBO x5!", TextOf("Combo(Clone)"));
        // Five full cuts at 75 each, plus ten times the combo of 5: 375 + 50 = 425.
        Assert.Equal(5 * 75 + 50, game.score);
    }

    [Fact]
    public void UncutRagdollLeavingCostsALifeAndAnyUncutPartResetsTheCombo()
    {
        Start("Game");
        // The combo is set by hand so that its reset to 0 can be seen when a ragdoll leaves uncut.
        game.combo = 3;
        Until(() => game.lives == 1);
        Assert.Equal(0, game.combo);
        Assert.Equal("Life lost", TextOf("LoseLife(Clone)"));
        Assert.Equal(1, Count("Life(Clone)"));

        Ragdoll ragdoll = Next();
        Cut(Part(ragdoll, "LeftArm"));
        game.combo = 2;
        // Next left the torso kinematic; making it dynamic again lets it fall off screen with an
        // arm still uncut.
        ragdoll.torsoObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        Until(() => ragdoll.leftScreen);
        Assert.Equal(0, game.combo);
        Assert.Equal(1, game.lives);
        Program.Wait(5);
        // Uses Unity's bool conversion of Object: the ragdoll must have been destroyed within five
        // seconds.
        Assert.False(ragdoll);
    }

    [Fact]
    public void SecondChanceGivesOneLifeOnceThenGameOver()
    {
        Start("Game");
        Until(() => game.lives == 0);
        Assert.False(Find("SecondChance") != null);
        // The panel must appear one second after the last life is lost, and no new ragdolls may be
        // added while it is shown.
        Program.Wait(1);
        Assert.True(Find("SecondChance") != null);
        int ragdolls = Count("Ragdoll(Clone)");
        Program.Wait(5);
        Assert.True(Count("Ragdoll(Clone)") <= ragdolls);

        // The ad result is Finished, as Start set it, so the offer succeeds.
        Program.Call("secondChance", null);
        Assert.Null(Find("SecondChance"));
        Assert.Equal(1, Count("Life(Clone)"));
        Until(() => game.lives == 0);
        Program.Wait(1);
        // A second run to zero lives skips the offer and goes straight to the final score and the
        // retry button.
        Assert.Null(Find("SecondChance"));
        Assert.Equal("0", TextOf("FinalScore"));
        Assert.NotNull(Find("RetryButton"));
    }

    [Fact]
    public void SecondChanceSkippedOrOfflineKeepsThePanel()
    {
        Start("Game");
        Until(() => game.lives == 0);
        Program.Wait(1);
        // A skipped ad gives no life. Going offline afterwards changes the offer text instead.
        Advertisement.result = ShowResult.Skipped;
        Program.Call("secondChance", null);
        Assert.Equal(0, game.lives);
        Assert.NotNull(Find("SecondChance"));
        Application.internetReachability = NetworkReachability.NotReachable;
        Program.Call("secondChance", null);
        Assert.Equal("No connection", TextOf("Offer"));
    }

    [Fact]
    public void GameOverSavesOnlyABeatenHighScore()
    {
        Start("Game", "highScore=10");
        game.score = 30;
        Program.Call("GameOver", null);
        Assert.Equal("30", TextOf("FinalScore"));
        Assert.Equal("Best: 30", TextOf("Best"));
        Assert.Equal(30, Saved("highScore"));
        // A lower score than the saved 30 must leave the saved high score unchanged.
        game.score = 20;
        Program.Call("GameOver", null);
        Assert.Equal(30, Saved("highScore"));
    }

    [Fact]
    public void HeartOnTheLastLifeGivesALife()
    {
        Start("Game");
        game.lives = 1;
        // Destroys every ragdoll on each frame until a heart appears, so the test waits on the
        // heart alone and no life is lost on the way.
        Until(() =>
        {
            foreach (GameObject g in Engine.Scene().Where(g => g.name == "Ragdoll(Clone)")) Object.Destroy(g);
            return Count("Heart(Clone)") > 0;
        });
        GameObject heart = Find("Heart(Clone)");
        // Holds the heart still at the world origin so that the fixed swipe that follows can cross
        // it.
        heart.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        heart.transform.position = new Vector3(0, 0, 0);
        Program.Swipe(300, 640, 420, 640);
        Assert.Equal(2, game.lives);
        Assert.Equal("Extra life!", TextOf("GainLife(Clone)"));
        Program.Wait(5);
        Assert.Equal(0, Count("Heart(Clone)"));
    }

    [Fact]
    public void LoadSceneFadesAndLoadsOnce()
    {
        Start("Game");
        Program.Call("loadScene", "Menu");
        // Two requests in a row must still load Menu only once; the overlay is checked after 1.1 s
        // and the load after 2.1 s.
        Program.Call("loadScene", "Menu");
        Program.Wait(1.1f);
        Assert.NotNull(Find("Overlay"));
        Program.Wait(1);
        Assert.Equal(1, Lines("scene Menu"));
        Assert.NotNull(Find("Menu"));
    }

    [Fact]
    public void EffectTextsShowOneAtATimeAndRemoveThemselves()
    {
        Start("Game");
        Ragdoll first = Next(), second = Next();
        Cut(Part(first, "Head"));
        Cut(Part(second, "Head"));
        // Two headshots in a row must leave a single SpecialText object, and selfDestruct must
        // remove it.
        Assert.Single(Engine.Scene(), g => g.GetComponent<SpecialText>() != null);
        Program.Call("selfDestruct", null);
        Assert.DoesNotContain(Engine.Scene(), g => g.GetComponent<SpecialText>() != null);
    }
}
