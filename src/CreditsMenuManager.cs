/*
 * Loads the scene named by mainMenuName when GoToMainMenu is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsMenuManager : MonoBehaviour
{
    public string mainMenuName;

    public void GoToMainMenu()
    {
        SceneManager.LoadScene(mainMenuName);
    }
}
