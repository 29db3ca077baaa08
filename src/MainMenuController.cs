/*
 * Loads the game, high score or credits scene named in the inspector when a menu button calls the
 * matching method, and on start creates the photography handler from its prefab if none exists
 * yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//Controls all of the main menu buttons
public class MainMenuController : MonoBehaviour
{
    public string gameSceneName;
    public string highScoreSceneName;
    public string creditsSceneName;

    public GameObject photographyHandlerPrefab;

    public void Start()
    {
        if(FindObjectOfType<PhotographyHandler>() == null)
        {
            Instantiate(photographyHandlerPrefab);
        }
    }

    public void GoToGame()
    {
        SceneManager.LoadScene(gameSceneName);
    }

    public void GoToHighScores()
    {
        SceneManager.LoadScene(highScoreSceneName);
    }
    public void GoToCredits()
    {
        SceneManager.LoadScene(creditsSceneName);
    }
}
