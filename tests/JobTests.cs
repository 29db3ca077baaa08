// One short test a job of shared/JOBS.md, played through the example's scenes, then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so every test boots the example afresh in its own
/// temporary folder. Dispose quits it before deleting that folder, and tests run one at a time
/// because they share static state such as Time.timeScale and Application.persistentDataPath.
/// </summary>
public class JobTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public JobTests() => Boot();

    public void Dispose()
    {
        Example.Run("quit");
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The data path is set before booting, so the high scores and photo files that the game reads
    /// and writes stay in this test's folder.
    /// </summary>
    void Boot(string platform = null)
    {
        Application.persistentDataPath = dir;
        Example.Boot(platform);
    }

    /// <summary>
    /// Aggregate drops every earlier result, so only the screen printed by the last command is
    /// returned; Run("click GoToMainMenu", "click GoToGame") gives the Game screen alone.
    /// </summary>
    static string Run(params string[] commands) => commands.Aggregate("", (_, command) => Example.Run(command));

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Looked up again on each use, so after a scene reload it gives the new probe's body.
    /// </summary>
    static Rigidbody Probe => Find<ProbeController>().GetComponent<Rigidbody>();

    // Through the intro; the probe then hovers where it was released.
    static void PlayAndHover()
    {
        // The probe is released at 4.1 seconds: the fade, the countdown and the release take 0.5 +
        // 1 + 2.6 in the intro test.
        Run("click GoToGame", "wait 4.1");
        // With no gravity and no velocity, the probe keeps its height, so a test can wait without
        // the probe crashing.
        Probe.useGravity = false;
        Probe.velocity = Vector3.zero;
    }

    [Fact]
    public void MainMenuOpensItsScenesWithOneHandler()
    {
        Assert.Contains("== HighScores", Run("click GoToHighScores"));
        Assert.Contains("== Game", Run("click GoToMainMenu", "click GoToGame"));
        // Going back through the main menu must not leave a second handler alive.
        Assert.Single(Object.FindObjectsOfType<PhotographyHandler>());
    }

    [Fact]
    public void CreditsGoBackToTheMainMenu()
    {
        Assert.Contains("== Credits", Run("click GoToCredits"));
        Assert.Contains("== MainMenu", Run("click GoToMainMenu"));
    }

    [Fact]
    public void LevelIntroFadesInCountsDownThenReleasesTheProbe()
    {
        Run("click GoToGame", "wait 0.5");
        // Half a second in, the fade graphic is about halfway.
        Assert.InRange(Find<LevelManager>().fadeGraphic.color.a, 0.4f, 0.6f);
        Assert.Contains("Countdown: 3", Run("wait 1"));
        // The intro runs at half speed, and the probe is not yet under control.
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Find<ProbeController>().enabled);
        var screen = Run("wait 2.6");
        Assert.Contains("Score: 0", screen);
        Assert.DoesNotContain("Countdown", screen);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Find<FeatureSpawner>().enabled);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ, Probe.constraints & (RigidbodyConstraints)14);
        Assert.True(Probe.velocity.y < 0);
    }

    [Fact]
    public void TapOrBoostButtonSetsTheBoostVelocity()
    {
        Run("click GoToGame", "wait 4.1");
        Run("tap");
        Assert.Equal(5f, Probe.velocity.y);
        Run("wait 0.2");
        Assert.True(Probe.velocity.y < 5);
        Run("press Jump");
        Assert.Equal(5f, Probe.velocity.y);
    }

    [Fact]
    public void FeaturesSpawnOnTheSpinningAsteroid()
    {
        // A fixed seed makes the spawns repeatable, so the first feature is an obstacle.
        Random.InitState(1);
        PlayAndHover();
        // The first feature appears between 0.9 and 1.1 seconds after hovering starts.
        Run("wait 0.9");
        Assert.True(Find<Lifetime>() == null);
        Run("wait 0.2");
        var obstacle = Find<Lifetime>();
        var spawner = Find<FeatureSpawner>().transform.position;
        Assert.Equal("SpawnedObstacle", obstacle.tag);
        // The obstacle hangs under the spinning asteroid, so it is carried away with it, more than
        // 5 units to the left after 1.5 seconds.
        Assert.Equal(Find<Rotate>().transform, obstacle.transform.parent);
        Assert.True(Vector3.Distance(spawner, obstacle.transform.position) < 1);
        var screen = Run("wait 1.5");
        Assert.Contains("IncomingSight", screen);
        Assert.NotNull(Find<Sight>());
        Assert.True(obstacle.transform.position.x < spawner.x - 5);
        Assert.DoesNotContain("IncomingSight", Run("wait 2"));
        // By now the obstacle's lifetime has run out and it has been destroyed.
        Run("wait 7");
        Assert.True(obstacle == null);
    }

    [Fact]
    public void MeteorsFallFromTheAreaFasterDownToTheMinimum()
    {
        PlayAndHover();
        // At z 30 the probe is well outside the meteors' fall area of x ±5 and z ±2, so no meteor
        // strikes it during the long waits.
        Probe.transform.position = new Vector3(0, 4, 30);
        var spawner = Find<MeteorSpawner>();
        Run("wait 18.2");
        // Of the objects with a lifetime, only the one falling meteor has a rigidbody at this
        // point.
        var meteor = Object.FindObjectsOfType<Lifetime>().Select(l => l.GetComponent<Rigidbody>()).Single(b => b != null);
        Assert.Equal(new Vector3(0, -8, 0), meteor.velocity);
        Assert.InRange(meteor.transform.position.x, -5f, 5f);
        Assert.InRange(meteor.transform.position.z, -2f, 2f);
        Run("wait 10");
        Assert.Equal(5f, spawner.timeBetweenMeteorSpawns);
        Assert.True(meteor == null);
        // A reduction of 5 from 5 would reach 0, yet the interval stops at 2, the minimum.
        spawner.reductionInTimeBetweenSpawnsPer10Seconds = 5;
        Run("wait 10");
        Assert.Equal(2f, spawner.timeBetweenMeteorSpawns);
    }

    [Fact]
    public void SightUnderTheProbeIsPhotographedOnce()
    {
        PlayAndHover();
        // During these 6 seconds a sight passes under the hovering probe and is photographed, and
        // the score is shown both as the total and as the photo's score.
        var screen = Run("wait 6");
        var score = Find<PhotographyHandler>().highScores[0];
        Assert.True(score > 90);
        Assert.Contains("\nScore: " + score, screen);
        Assert.Contains("PhotoScore: " + score, screen);
        Assert.DoesNotContain("PhotoScore", Run("wait 3"));

        var sight = Find<Sight>();
        // Once taken, the sight cannot score again, so a second try from 3 units above leaves the
        // total unchanged.
        Assert.False(sight.Photographable);
        Find<ProbeController>().transform.position = sight.transform.position + Vector3.up * 3;
        Find<ProbeController>().TryToPhotograph(false);
        Assert.Equal(score.ToString(), Find<LevelManager>().totalScoreText.text);
    }

    [Fact]
    public void PhotoScoreHalvesEachFloorAtZero()
    {
        PlayAndHover();
        var probe = Find<ProbeController>().gameObject;
        var sight = new GameObject("Sight");
        // Height error 2.3 costs floor(9.2) = 9; 5 off centre costs 20.
        probe.transform.position = new Vector3(0, 6.3f, 0);
        sight.transform.position = new Vector3(30, 0, 0);
        Assert.Equal(41, Find<PhotographyHandler>().TakePhoto(probe, sight));
        // Here the sight is 5 away horizontally (a 3, 4, 5 triangle), and the probe is 20 units
        // up.
        probe.transform.position = new Vector3(0, 20, 0);
        sight.transform.position = new Vector3(3, 0, 4);
        Assert.Equal(30, Find<PhotographyHandler>().TakePhoto(probe, sight));
    }

    [Fact]
    public void NoSightBelowGivesNoPhotoUnlessForced()
    {
        PlayAndHover();
        var probe = Find<ProbeController>();
        probe.TryToPhotograph(false);
        Assert.DoesNotContain("PhotoScore", Run("wait 0.1"));
        // Forcing takes a photo even with nothing below it, and that photo scores 0.
        probe.TryToPhotograph(true);
        Assert.Contains("PhotoScore: 0", Run("wait 0.1"));
    }

    [Fact]
    public void BestPhotoIsKeptAcrossRunsAndRClearsTheTable()
    {
        PlayAndHover();
        // Quitting saves the table and the best photo, which a fresh boot loads again; pressing R
        // then saves an empty table.
        Run("wait 6", "quit");
        Boot();
        Assert.True(Find<PhotographyHandler>().highScores[0] > 0);
        Assert.True(File.Exists(dir + "/HighScorePhoto0.png"));
        Run("press R", "quit");
        Boot();
        Assert.Equal(0, Find<PhotographyHandler>().highScores[0]);
    }

    [Fact]
    public void TieRanksBelowAndPhotoFilesFollowTheirScores()
    {
        PlayAndHover();
        var handler = Find<PhotographyHandler>();
        // The table holds 8 scores, each with a photo file at its rank.
        handler.highScores = new[] { 90, 80, 70, 60, 50, 40, 30, 20 };
        for (int i = 0; i < PhotographyHandler.HIGH_SCORES_TRACKED; i++) File.WriteAllText(dir + "/HighScorePhoto" + i + ".png", "photo " + i);
        var probe = Find<ProbeController>().gameObject;
        var sight = new GameObject("Sight");
        probe.transform.position = new Vector3(0, 4, 0);
        sight.transform.position = new Vector3(3, 0, 4);
        // A new 80 ties with rank 1 and goes in below it at rank 2, and the lowest score, 20,
        // drops off. The old files 2 to 6 move down to 3 to 7, file 7 is lost, and files 0 and 1
        // stay where they are.
        Assert.Equal(80, handler.TakePhoto(probe, sight));
        Assert.Equal(new[] { 90, 80, 80, 70, 60, 50, 40, 30 }, handler.highScores);
        Assert.Equal(Enumerable.Range(0, 7).Select(i => "photo " + i),
            new[] { 0, 1, 3, 4, 5, 6, 7 }.Select(i => File.ReadAllText(dir + "/HighScorePhoto" + i + ".png")));
    }

    [Fact]
    public void CrashAfterAPhotoShowsTheEndScreen()
    {
        PlayAndHover();
        Run("wait 6");
        Probe.useGravity = true;
        // A crash stops time and shows the death message, and 2.5 seconds later the end screen
        // follows.
        Assert.Contains("DeathMessage", Run("wait 1"));
        Assert.Equal(0f, Time.timeScale);
        var screen = Run("wait 2.5");
        var score = Find<PhotographyHandler>().highScores[0];
        Assert.Contains("== EndGame", screen);
        Assert.Contains("TotalScore: " + score, screen);
        // With a single photo, the average equals the total and is shown with one decimal.
        Assert.Contains("AverageScore: " + score + ".0", screen);
        // The end screen shows one result for each photo taken this run.
        Assert.Single(Object.FindObjectsOfType<PhotoResult>());
    }

    [Fact]
    public void CrashWithoutAPhotoRestartsTheLevel()
    {
        Run("click GoToGame", "wait 4.1");
        var level = Find<LevelManager>();
        Assert.Contains("DeathMessage", Run("wait 1"));
        // With no photo, the crash reloads the level, so the old level manager is destroyed and a
        // new one is created. The ResetLevel button then reloads the level in the same way.
        Assert.Contains("== Game", Run("wait 2.5"));
        Assert.True(level == null);
        level = Find<LevelManager>();
        Run("click ResetLevel");
        Assert.True(level == null);
    }

    [Fact]
    public void ObstacleFreezesTimeWhileAMeteorTumbles()
    {
        PlayAndHover();
        // A meteor placed on the probe halves time, turns off gravity and knocks the probe up and
        // to the left, while an obstacle stops time altogether.
        Object.Instantiate(Find<MeteorSpawner>().meteorPrefab, Probe.transform.position, Quaternion.identity);
        Run("wait 0.1");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Probe.useGravity);
        Assert.Equal(new Vector3(-0.5f, 1, 0), Probe.velocity);
        Run("click ResetLevel", "wait 4.1");
        Object.Instantiate(Find<FeatureSpawner>().obstaclePrefabs[0], Probe.transform.position, Quaternion.identity);
        Run("wait 0.1");
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void EndScreenCreatesAMissingHandlerAndGoesBack()
    {
        Object.Destroy(Find<PhotographyHandler>().gameObject);
        // The wait lets the destruction take effect before the end scene loads, which then has to
        // create its own handler.
        Run("wait 0.1");
        SceneManager.LoadScene("EndGame");
        Assert.Contains("== EndGame", Run("wait 0.1"));
        Assert.Single(Object.FindObjectsOfType<PhotographyHandler>());
        Assert.Contains("== MainMenu", Run("click GoToMainMenu"));
    }

    [Fact]
    public void HighScoreScreenShowsSavedScoresWithTheirPhotos()
    {
        // The game is quit first so that the saved scores and the photo are in place before the
        // next boot reads them.
        Run("quit");
        PlayerPrefs.SetInt("HighScore0", 95);
        PlayerPrefs.SetInt("HighScore1", 60);
        PlayerPrefs.Save();
        File.WriteAllBytes(dir + "/HighScorePhoto0.png", new Texture2D(2, 2).EncodeToJPG(90));
        Boot();
        var screen = Run("click GoToHighScores", "wait 0.1");
        // Only the 95 has a photo file, and the preview is that 2 by 2 picture.
        Assert.Contains("PhotoResultScore: Score 95/100", screen);
        // The scores without a photo file are not shown.
        Assert.Equal(2, Object.FindObjectsOfType<PhotoResult>().Single().previewImage.texture.width);
    }

    [Fact]
    public void ScreenIsDrawnThroughTheDangerMaterialForTheProbesHeight()
    {
        Run("click GoToGame");
        var shader = Find<DangerZoneShader>();
        // At the start, the probe is low, and the screen shows the low danger colour. At a height
        // of 8, the screen shows the high danger colour.
        Assert.Equal(shader.lowDangerMaterial.color, ScreenPixel());
        Find<ProbeController>().transform.position = new Vector3(0, 8, 0);
        Run("wait 0.1");
        Assert.Equal(shader.highDangerMaterial.color, ScreenPixel());
    }

    static Color ScreenPixel()
    {
        // Pixels are stored from the bottom, so this reads the bottom left pixel of the screen.
        RenderTexture.active = PlayerLoop.screen;
        var picture = new Texture2D(1, 1);
        picture.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
        return picture.GetPixel(0, 0);
    }

    [Fact]
    public void BackgroundScrollsWithTime()
    {
        Run("click GoToGame");
        var material = Find<ScrollTexture>().localMaterial;
        var before = material.GetTextureOffset("_MainTex").x;
        // The last argument of the check below allows differences beyond three decimal places.
        Run("wait 1");
        // 0.1 a second at the intro's half speed.
        Assert.Equal(before + 0.05f, material.GetTextureOffset("_MainTex").x, 3);
    }

    [Fact]
    public void EscapeQuitsOnAndroidOnly()
    {
        // Elsewhere, Escape leaves the menu open, but on Android it quits the game.
        Assert.Contains("== MainMenu", Run("press Escape"));
        Boot("Android");
        Assert.Equal("== quit", Run("press Escape"));
    }
}
