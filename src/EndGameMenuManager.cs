/*
 * Instantiates photographyManagerPrefab on Start if no PhotographyHandler exists in the scene, and
 * loads the main menu scene on request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndGameMenuManager : MonoBehaviour
{
    public string mainMenuSceneName;
    public GameObject photographyManagerPrefab;

    public void Start()
    {
        if (FindObjectOfType<PhotographyHandler>() == null)
        {
            Instantiate(photographyManagerPrefab);
        }
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene(mainMenuSceneName);
    }
}
