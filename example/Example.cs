// The start: does the host's part for the scripts on the Unity stand-in. It fills the build list with the five
// scenes and the prefabs, made in code as the editor would hold them, and turns typed commands into button
// clicks, mouse taps, key presses and frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Example
{
    /// <summary>
    /// False once PlayerLoop.Frame reports that the application has quit; after that Run steps no
    /// more frames and Screen gives only "== quit".
    /// </summary>
    public static bool running;
    /// <summary>
    /// Made on each Boot and then taken off the object list, so scene loads never destroy them; the
    /// scene builders hand them to components.
    /// </summary>
    static GameObject handlerPrefab, obstaclePrefab, sightPrefab, meteorPrefab;

    public static void Main(string[] args)
    {
        Boot(args.FirstOrDefault());
        Console.WriteLine(Screen());
        string line;
        while (running && (line = Console.ReadLine()) != null && line != "quit") Console.WriteLine(Run(line));
        // Quits even when input simply ended: one more frame saves the player prefs and destroys
        // every object. Its screen is not printed.
        Run("quit");
    }

    // A fresh start on the given platform, in the main menu.
    public static void Boot(string platform = null)
    {
        // Without this, objects left by an earlier Boot would stay, and the five scenes would be
        // appended after the old ones in the build list.
        PlayerLoop.Reset();
        // Only RuntimePlatform names parse; an unknown one throws ArgumentException.
        Application.platform = Enum.Parse<RuntimePlatform>(platform ?? "LinuxPlayer");
        MakePrefabs();
        // The order fixes the build indices, MainMenu 0 through Credits 4. The handler's scene
        // numbers in MakePrefabs (Game 1, EndGame 2, HighScores 3) must match them.
        SceneManager.buildSettings.AddRange(new (string, Action)[]
        {
            ("MainMenu", MainMenu), ("Game", Game), ("EndGame", EndGame), ("HighScores", HighScores), ("Credits", Credits)
        });
        // Only marks index 0 pending; the first frame builds the menu and then starts its
        // behaviours.
        SceneManager.LoadScene(0);
        running = PlayerLoop.Frame();
    }

    // click METHOD, tap, press KEY, wait SECONDS or quit; gives the screen after it.
    public static string Run(string command)
    {
        // Splitting into at most two parts keeps the rest of the line as one argument, e.g. "wait
        // 1.5" gives ["wait", "1.5"]. Click, press or wait with no argument throws at words[1].
        var words = command.Trim().Split(' ', 2);
        // A press is held in the first frame and seen by GetButtonUp or GetMouseButtonUp only in
        // the second, after EndFrame moves it to released.
        int frames = 2;
        switch (words[0])
        {
            case "click":
                // Takes the first behaviour on an active object whose type has a public method of
                // exactly that name. First throws if none has one, and the method must take no
                // parameters.
                var button = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().GetMethod(words[1]) != null);
                button.GetType().GetMethod(words[1]).Invoke(button, null);
                // One frame is enough for a scene the method loads, since LoadPending builds it at
                // the start of the next frame.
                frames = 1;
                break;
            case "tap": Input.Press("mouse0"); break;
            case "press": Input.Press(words[1]); break;
            // Frames are 1/60 s of unscaled time: "wait 1.5" runs 90 frames, "wait 0.01" rounds up
            // to 1, and zero or less runs none. The invariant culture reads "1.5" the same in any
            // locale.
            case "wait": frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); break;
            // One frame lets Frame see the quit flag, save the prefs, destroy all objects and
            // return false.
            case "quit": Application.Quit(); frames = 1; break;
            default: return "Commands: click METHOD, tap, press KEY, wait SECONDS, quit";
        }
        for (; frames > 0 && running; frames--) running = PlayerLoop.Frame();
        return Screen();
    }

    // The active scene's name, then each active UI Text.
    public static string Screen() => running
        ? string.Join("\n", Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name + ": " + t.text).Prepend("== " + SceneManager.GetActiveScene().name))
        : "== quit";

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static Text Label(string name, string text, Transform parent = null)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static GameObject Tagged(GameObject go, string tag)
    {
        go.tag = tag;
        return go;
    }

    static void Sphere(GameObject go, float radius) => go.AddComponent<SphereCollider>().radius = radius;

    /// <summary>
    /// The prefabs are built as live objects so that fields can point at their children, then taken
    /// off the object list. No frame runs in between, so none is ever started.
    /// </summary>
    static void MakePrefabs()
    {
        var result = Add<PhotoResult>("PhotoResult");
        // These fields point inside the PhotoResult hierarchy; Instantiate redirects them to the
        // copy's own children.
        result.previewImage = Add<RawImage>("Preview", result.transform);
        result.imageNameText = Label("PhotoName", "", result.transform);
        result.scoreText = Label("PhotoResultScore", "", result.transform);
        result.scoreDescription = "Score ";

        var handler = Add<PhotographyHandler>("PhotographyHandler");
        handler.gameScreenSceneNum = 1;
        handler.endGameScreenSceneNum = 2;
        handler.highScoreScreenSceneNum = 3;
        handler.probeRenderTexture = new RenderTexture(256, 256, 24);
        handler.photoPreviewPrefab = result.gameObject;
        // These names must match the objects Game builds: PhotoViewer, with its children
        // PhotoViewerImage and PhotoScore.
        handler.photoViewerObjectName = "PhotoViewer";
        handler.photoViewerImageObjectName = "PhotoViewerImage";
        handler.photoScoreTextObjectName = "PhotoScore";
        handler.photoViewDuration = 3;
        handler.maxScoreHeight = 4;
        handlerPrefab = handler.gameObject;

        obstaclePrefab = Tagged(Add<Lifetime>("Obstacle").gameObject, "SpawnedObstacle");
        Sphere(obstaclePrefab, 1);

        var sight = Add<Sight>("Sight");
        sight.sightRenderer = sight.gameObject.AddComponent<Renderer>();
        sight.photographableMaterial = new Material { name = "Sight", color = new Color(1, 0.8f, 0) };
        sight.unphotographableMaterial = new Material { name = "SightTaken", color = new Color(0.4f, 0.4f, 0.4f) };
        // Layer 8 is bit 256, the probe's detectSightMask in Game, so a raycast with that mask
        // finds a sight only while its object is on layer 8.
        sight.photographableLayer = 8;
        sight.unphotographableLayer = 9;
        sight.gameObject.layer = 8;
        Sphere(sight.gameObject, 1);
        sight.gameObject.AddComponent<PhotoTakingArea>();
        sight.gameObject.AddComponent<Lifetime>();
        sightPrefab = sight.gameObject;

        meteorPrefab = Add<Lifetime>("Meteor").gameObject;
        meteorPrefab.AddComponent<Rigidbody>().useGravity = false;
        Sphere(meteorPrefab, 0.5f);

        foreach (var prefab in new[] { result.gameObject, handlerPrefab, obstaclePrefab, sightPrefab, meteorPrefab }) PlayerLoop.MakePrefab(prefab);
    }

    static void MainMenu()
    {
        var menu = Add<MainMenuController>("MainMenu");
        menu.gameSceneName = "Game";
        menu.highScoreSceneName = "HighScores";
        menu.creditsSceneName = "Credits";
        menu.photographyHandlerPrefab = handlerPrefab;
        menu.gameObject.AddComponent<SupportBackScript>();
        // Only screen text naming what to type after click; click itself searches every active
        // behaviour.
        Label("Buttons", "GoToGame GoToHighScores GoToCredits");
    }

    static void Credits()
    {
        Add<CreditsMenuManager>("Credits").mainMenuName = "MainMenu";
        Label("Buttons", "GoToMainMenu");
    }

    static void HighScores()
    {
        Add<CreditsMenuManager>("Back").mainMenuName = "MainMenu";
        Tagged(new GameObject("Photos"), "PhotoResultViewer");
        Label("Buttons", "GoToMainMenu");
    }

    static void EndGame()
    {
        var end = Add<EndGameMenuManager>("EndGame");
        end.mainMenuSceneName = "MainMenu";
        end.photographyManagerPrefab = handlerPrefab;
        Tagged(new GameObject("Photos"), "PhotoResultViewer");
        Tagged(Label("TotalScore", "").gameObject, "TotalScoreText");
        Tagged(Label("AverageScore", "").gameObject, "AverageScoreText");
        Label("Buttons", "GoToMainMenu");
    }

    static void Game()
    {
        var level = Add<LevelManager>("LevelManager");
        level.delayAtGameStart = 3;
        level.nameOfThisLevel = "Game";
        level.timeScaleDuringDelay = 0.5f;
        level.timeToFadeInOrOut = 1;
        level.timeTillBeginFadeOut = 1;
        level.countDownPanel = new GameObject("CountdownPanel");
        level.countdownText = Label("Countdown", "", level.countDownPanel.transform);
        level.scoreDisplayPanel = new GameObject("ScorePanel");
        level.totalScoreText = Label("Score", "0", level.scoreDisplayPanel.transform);
        level.fadeGraphic = Add<Image>("Fade");
        var viewer = new GameObject("PhotoViewer");
        Add<RawImage>("PhotoViewerImage", viewer.transform);
        Label("PhotoScore", "", viewer.transform);
        // Inactive at first, so Find, FindObjectsOfType and thus Screen skip them until they are
        // activated.
        var sign = Label("IncomingSight", "A sight is coming!").gameObject;
        sign.SetActive(false);
        var death = Label("DeathMessage", "The probe is lost.").gameObject;
        death.SetActive(false);

        var probe = Add<ProbeController>("Probe");
        // The asteroid's top is at y = 0. The probe's centre sits 54 from the asteroid's centre,
        // above the 50.5 at which the two spheres overlap, so no trigger fires at start.
        probe.transform.position = new Vector3(0, 4, 0);
        Sphere(probe.gameObject, 0.5f);
        level.psycheProbeBody = probe.gameObject.AddComponent<Rigidbody>();
        level.psycheProbeController = probe;
        probe.levelManager = level;
        // "press Jump" feeds this name to Input, and GetButtonUp("Jump") sees it a frame later.
        probe.boostUpwardsAxis = "Jump";
        probe.boostVelocity = new Vector3(0, 5, 0);
        probe.deathActivatedUIComponent = death;
        probe.detectSightMask = 1 << 8;
        probe.photographyHandlerPrefab = handlerPrefab;

        var asteroid = Add<Rotate>("Asteroid");
        Tagged(asteroid.gameObject, "AsteroidSurface");
        asteroid.transform.position = new Vector3(0, -50, 0);
        Sphere(asteroid.gameObject, 50);
        asteroid.gameObject.AddComponent<Rigidbody>().useGravity = false;
        asteroid.torqueDirection = Vector3.forward;
        asteroid.torqueMagnitude = 0.1f;

        // On the surface 0.3 rad ahead of the probe, its up along the surface's normal.
        var spawner = Add<FeatureSpawner>("FeatureSpawner");
        // x = 50·sin 0.3 ≈ 14.78 and y = 50·cos 0.3 − 50 ≈ −2.23, a point 50 from the asteroid's
        // centre (0, −50, 0).
        spawner.transform.position = new Vector3(50 * MathF.Sin(0.3f), 50 * MathF.Cos(0.3f) - 50, 0);
        // −0.3 rad is about −17.19°; turning about Z by it maps (0, 1, 0) to (sin 0.3, cos 0.3,
        // 0).
        spawner.transform.rotation = Quaternion.Euler(0, 0, -0.3f * 180 / MathF.PI);
        spawner.obstaclePrefabs = new[] { obstaclePrefab };
        spawner.sightPrefabs = new[] { sightPrefab };
        spawner.secondsBetweenSpawns = 1.5f;
        spawner.secondsTillFirstSpawn = 1;
        spawner.asteroidObject = asteroid.gameObject;
        spawner.obstacleLifetime = 10;
        spawner.featureHeightVariability = 0.3f;
        spawner.featureSizeVariability = 0.2f;
        spawner.spawnsBetweenSightsMin = 2;
        spawner.spawnsBetweenSightsMax = 3;
        spawner.startingSpawnsTillSight = 1;
        spawner.incomingSightDisplay = sign;
        spawner.incomingSightSignDuration = 2;
        level.spawnerController = spawner;

        var meteors = Add<MeteorSpawner>("MeteorSpawner");
        var area = Add<MeshFilter>("MeteorArea");
        area.transform.position = new Vector3(0, 20, 0);
        area.mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(10, 0, 4)) };
        meteors.meteorPrefab = meteorPrefab;
        meteors.meteorSpawningArea = area.gameObject;
        meteors.timeBetweenMeteorSpawns = 6;
        meteors.timeTillFirstMeteor = 20;
        meteors.reductionInTimeBetweenSpawnsPer10Seconds = 1;
        meteors.minimumTimeBetweenMeteorSpawns = 2;
        meteors.spawningSpeed = 8;
        meteors.meteorLifetime = 5;

        var camera = Add<DangerZoneShader>("Camera");
        camera.lowDangerMaterial = new Material { name = "LowDanger", color = new Color(0.6f, 0.8f, 1) };
        camera.highDangerMaterial = new Material { name = "HighDanger", color = new Color(1, 0.3f, 0.3f) };
        camera.probeObject = probe.gameObject;
        camera.dangerIncreaseThreshold = 7;

        var background = Add<ScrollTexture>("Background");
        background.scrollSpeed = new Vector2(0.1f, 0);
        background.localMaterial = new Material { name = "Stars" };
        new GameObject("BackKey").AddComponent<SupportBackScript>();
    }
}
