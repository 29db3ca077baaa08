/*
 * Keeps one persistent object across scenes that captures probe photos, scores them, shows each
 * briefly, and keeps a ranked table of eight scores in PlayerPrefs with a matching photo file per
 * rank on disk. OnSceneLoaded picks its role by build index: the game scene gets fresh previews
 * and viewer lookups, the end screen lays out the previews collected during play, and the high
 * score screen reloads the saved photos first. TakePhoto relies on the viewer objects found during
 * game scene setup.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class PhotographyHandler : MonoBehaviour
{
    public int gameScreenSceneNum;
    public int endGameScreenSceneNum;
    public int highScoreScreenSceneNum;

    public RenderTexture probeRenderTexture;
    public int photoFileHeight = 256;
    public int photoFileWidth = 256;
    public int imageQuality = 50;
    public TextureFormat photoTextureFormat;
    public GameObject photoPreviewPrefab;

    private GameObject photoViewerHolder;
    public string photoViewerObjectName;
    public RawImage photoViewerImage;
    public string photoViewerImageObjectName;
    public Text photoScoreText;
    public string photoScoreTextObjectName;
    public float photoViewDuration;

    private int totalScoreToShow;
    private float averageScoreToShow;
    /// <summary>
    /// Maps each photo texture to its score; filled by TakePhoto during play or by the high score
    /// loads, then read by ShowImagesWithScores.
    /// </summary>
    private Dictionary<Texture2D, int> photoPreviews;

    public const string PHOTO_ID_MAX_PLAYER_PREF = "MaximumPhotoID";
    public const string SCORE_PLAYER_PREF_PREFIX = "HighScore";
    public const int HIGH_SCORES_TRACKED = 8;
    public const float MAX_TIME_SPEND_WAITING = 2.0f;

    //Highest heights should be the path of the rock for best results
    public float maxScoreHeight = 0.0f;
    /// <summary>
    /// Each half of a photo's score starts at its maximum and loses the error times the loss rate,
    /// floored and never below zero; with both maxima at 50 a photo scores 0 to 100.
    /// </summary>
    public int maxScoreFromHeight = 50;
    public float scoreLossFromHeightError = 4.0f;
    public int maxScoreFromCentricity = 50;
    public float scoreLossFromCentricityError = 4.0f;

    public int[] highScores;

    /// <summary>
    /// Counts finished photo loads, successful or not, so LoadHighScores can tell when all have
    /// ended.
    /// </summary>
    private int numImagesLoaded;

    // Start is called before the first frame update
    private void Start()
    {
        // Keeps this handler, its table and previews alive through scene changes; the menu and
        // probe only create one when none is found.
        DontDestroyOnLoad(gameObject);

        photoPreviews = new Dictionary<Texture2D, int>();

        // The current scene loaded before the subscription below, so it is handled by hand here.
        // highScores is filled afterwards, which still works on the high score screen because the
        // loads read it only after their first yield.
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);

        SceneManager.sceneLoaded += OnSceneLoaded;

        highScores = new int[HIGH_SCORES_TRACKED];
        for (int i = 0; i < HIGH_SCORES_TRACKED; i++)
        {
            highScores[i] = PlayerPrefs.GetInt(SCORE_PLAYER_PREF_PREFIX + i);
        }
    }

    private void Update()
    {
        // Pressing r erases the high scores table
        if (Input.GetKeyUp(KeyCode.R))
        {
            Debug.Log("Deleting all player high scores.");
            // Clears the saved table; saved photo files stay on disk.
            highScores = new int[HIGH_SCORES_TRACKED];
            SaveHighScoreValues();
        }
    }

    /// <summary>
    /// Captures the probe camera's render texture, scores the shot against the given sight, shows
    /// it in the viewer, inserts it into the high score table if it beats an entry, and records it
    /// for the end screen; returns the score, 0 when sight is null.
    /// </summary>
    public int TakePhoto(GameObject probe, GameObject sight)
    {
        Texture2D probePicture = new Texture2D(photoFileWidth, photoFileHeight);
        RenderTexture.active = probeRenderTexture;
        probePicture.ReadPixels(new Rect(0, 0, probeRenderTexture.width, probeRenderTexture.height), 0, 0);
        // The same JPG bytes feed both the displayed copy and the saved high score file, so the
        // read texture is freed once encoded.
        byte[] bytes = probePicture.EncodeToJPG(imageQuality);
        Destroy(probePicture);

        //Compute Score
        int photoScore = 0;
        if(sight != null)
        {
            //By height score
            var heightError = Mathf.Abs(probe.transform.position.y - maxScoreHeight);
            var probePos = new Vector2(probe.transform.position.x, probe.transform.position.z);
            var sightPos = new Vector2(sight.transform.position.x, sight.transform.position.z);
            var centricityError = Vector2.Distance(probePos, sightPos);

            // Example with defaults 50 and 4.0: a height error of 2.3 costs floor(9.2) = 9, giving
            // 41; a centricity error of 15 costs 60, which clamps to 0, so the photo scores 41.
            var scoreFromHeight = Mathf.Max(maxScoreFromHeight - Mathf.FloorToInt(scoreLossFromHeightError*heightError), 0);
            var scoreFromCentricity = Mathf.Max(maxScoreFromCentricity - Mathf.FloorToInt(scoreLossFromCentricityError*centricityError), 0);
            
            photoScore = scoreFromHeight + scoreFromCentricity;
            Debug.Log("Photo received score of: " + photoScore + " (" + scoreFromHeight + "/" + scoreFromCentricity + ").");
        }

        //Load it into the display window
        Texture2D probePictureToDisplay = new Texture2D(photoFileWidth, photoFileHeight);
        probePictureToDisplay.LoadImage(bytes);
        photoViewerImage.texture = probePictureToDisplay;
        photoScoreText.text = photoScore.ToString();

        //Open the display window for a few seconds
        photoViewerHolder.SetActive(true);
        // Restarting the coroutine gives a new photo the full viewing time instead of hiding at
        // the previous photo's deadline.
        StopCoroutine("HidePhotoViewer");
        StartCoroutine("HidePhotoViewer");

        //Record high scores
        int newMaxRank = -1;
        for (int i = 0; i < HIGH_SCORES_TRACKED; i++)
        {
            // Strict comparison places a tie below the existing equal score. Example: table 90,
            // 70, 50, 0 and a photo of 60 gives rank 2 and table 90, 70, 60, 50, with the last
            // score pushed out.
            if (photoScore > highScores[i])
            {
                newMaxRank = i;

                // Shifts each score one slot down and drops the last.
                int oldScore = photoScore;
                //Insert it into the list and push other scores down
                for (int j = i; j < HIGH_SCORES_TRACKED; j++)
                {
                    int tempScore = highScores[j];
                    highScores[j] = oldScore;
                    oldScore = tempScore;
                }

                //Stop searching
                break;
            }
        }

        if (newMaxRank > -1)
        {
            // The photo files move down with their scores; the last one drops out.
            for (int j = HIGH_SCORES_TRACKED - 2; j >= newMaxRank; j--)
            {
                var from = Application.persistentDataPath + "/HighScorePhoto" + j + ".png";
                if (File.Exists(from)) File.Move(from, Application.persistentDataPath + "/HighScorePhoto" + (j + 1) + ".png", true);
            }
            var path = Application.persistentDataPath + "/HighScorePhoto" + newMaxRank + ".png";
            Debug.Log("Taking a photograph and storing it at: " + path);
            File.WriteAllBytes(path, bytes);
            SaveHighScoreValues();
        }

        //Store it to create the previews at the end of the game
        photoPreviews.Add(probePictureToDisplay, photoScore);

        return photoScore;
    }

    /// <summary>
    /// Starts all eight photo loads at once, then waits frame by frame, in unscaled time, until
    /// each has finished or the timeout passes, and shows whatever previews have arrived.
    /// </summary>
    IEnumerator LoadHighScores()
    {
        Debug.Log("Beginning to load high scores from disk.");

        numImagesLoaded = 0;
        for (int i = 0; i < HIGH_SCORES_TRACKED; i++)
        {
            string highScorePhotoPath = "file:///" + Application.persistentDataPath + "/HighScorePhoto" + i + ".png";
            StartCoroutine(LoadHighScoreWithImage(highScorePhotoPath, i));
        }

        var beginTime = Time.unscaledTime;
        while (numImagesLoaded < HIGH_SCORES_TRACKED && Time.unscaledTime - beginTime < MAX_TIME_SPEND_WAITING)
        {
            Debug.Log("Waiting for loaded high scores for " + (Time.unscaledTime - beginTime) + " seconds.");
            yield return null;
        }

        if(numImagesLoaded == HIGH_SCORES_TRACKED)
        {
            Debug.Log("Finishing loading high scores.");
        } else
        {
            Debug.Log("High score load timeout.");
        }

        ShowImagesWithScores();
    }

    /// <summary>
    /// Loads one saved photo through a file URL; the counter rises whether or not the load worked,
    /// so a missing file does not hold up the wait.
    /// </summary>
    IEnumerator LoadHighScoreWithImage(string url, int index)
    {
        using (var imageLoader = new WWW(url))
        {
            yield return imageLoader;
            var highScoreTexture = new Texture2D(photoFileWidth, photoFileHeight);
            imageLoader.LoadImageIntoTexture(highScoreTexture);
            numImagesLoaded++;

            // Loads that end after the timeout still add to the dictionary, but they are not
            // displayed; a score whose photo file is missing is not shown.
            if (imageLoader.error == null) photoPreviews[highScoreTexture] = highScores[index];
        }
    }

    /// <summary>
    /// Called at the end of a run: with no photos it reloads the current scene to start again,
    /// otherwise it keeps the totals for the end screen. Example: 150 over 2 photos shows 150 and
    /// an average of 75.0.
    /// </summary>
    public void TryEndGameSession(int totalScore, int photosTaken)
    {
        if(photoPreviews.Count == 0)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        } else
        {
            totalScoreToShow = totalScore;
            averageScoreToShow = (float)totalScore / photosTaken;

            SceneManager.LoadScene(endGameScreenSceneNum);
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        
        // Roles are chosen by build index as set in the inspector; any other scene, such as the
        // menu, only logs.
        if (scene.buildIndex == gameScreenSceneNum)
        {
            //Initialize appropriate values for game
            Debug.Log("PhotographyHandler initializing for game screen: " + scene.buildIndex);
            photoPreviews = new Dictionary<Texture2D, int>();
            photoViewerHolder = GameObject.Find(photoViewerObjectName);
            photoViewerImage = GameObject.Find(photoViewerImageObjectName).GetComponent<RawImage>();
            photoScoreText = GameObject.Find(photoScoreTextObjectName).GetComponent<Text>();
            totalScoreToShow = 0;
            averageScoreToShow = 0;
            photoViewerHolder.SetActive(false);            
        } else if (scene.buildIndex == endGameScreenSceneNum)
        {
            //Initialize appropriate values for end screen
            Debug.Log("PhotographyHandler initializing for end game screen: " + scene.buildIndex);
            ShowImagesWithScores();
        } else if(scene.buildIndex == highScoreScreenSceneNum)
        {
            //Initialize appropriate values for high score screen
            Debug.Log("PhotographyHandler initializing for high scores screen: " + scene.buildIndex);
            photoPreviews = new Dictionary<Texture2D, int>();
            StartCoroutine("LoadHighScores");
        } else
        {
            Debug.Log("Photography handler loading into unknown scene: " + scene.buildIndex);
        }

    }

    /// <summary>
    /// The total and average texts are optional and set only if their tagged objects exist, while
    /// every preview entry becomes a PhotoResult child of the object tagged PhotoResultViewer,
    /// named Photo 1, Photo 2 and so on in dictionary order.
    /// </summary>
    private void ShowImagesWithScores()
    {
        GameObject photosHolder = GameObject.FindGameObjectWithTag("PhotoResultViewer");

        GameObject totalScoreText = GameObject.FindGameObjectWithTag("TotalScoreText");
        if (totalScoreText) totalScoreText.GetComponent<Text>().text = totalScoreToShow.ToString();

        GameObject averageScoreText = GameObject.FindGameObjectWithTag("AverageScoreText");
        if (averageScoreText) averageScoreText.GetComponent<Text>().text = averageScoreToShow.ToString("0.0");

        int photoNumber = 1;
        foreach(KeyValuePair<Texture2D, int> entry in photoPreviews)
        {
            var photoTexture = entry.Key;
            var photoScore = entry.Value;

            var resultPhoto = Instantiate(photoPreviewPrefab);
            resultPhoto.transform.SetParent(photosHolder.transform);

            resultPhoto.GetComponent<PhotoResult>().InitializePhotoResult(photoTexture, "Photo " + photoNumber, photoScore);
            photoNumber++;
        }
    }

    IEnumerator HidePhotoViewer()
    {
        yield return new WaitForSeconds(photoViewDuration);
        photoViewerHolder.SetActive(false);
    }

    private void SaveHighScoreValues()
    {
        for (int i = 0; i < HIGH_SCORES_TRACKED; i++)
        {
            PlayerPrefs.SetInt(SCORE_PLAYER_PREF_PREFIX + i, highScores[i]);
        }
        // Written to disk now, since prefs set while the application quits may never be.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves once more when the handler is torn down, such as on quit.
    /// </summary>
    private void OnDestroy()
    {
        SaveHighScoreValues();
    }
}
