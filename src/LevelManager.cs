/*
 * Runs the level's intro and ending. Start sets the slowed time scale, freezes the probe, disables
 * its controller and the spawner, and fades in. Then a countdown sets the time scale to 1 and
 * enables play. AddSightsScore tallies score and photos. ProbeDied fades out and hands both totals
 * to the photo handler. Fades and countdown use unscaled time, so they run in real seconds
 * whatever the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    public float delayAtGameStart;
    public string nameOfThisLevel;

    //object to disable at the start of the level and enable after the delay
    public ProbeController psycheProbeController;
    public Rigidbody psycheProbeBody;
    public FeatureSpawner spawnerController;
    public PhotographyHandler photoHandler;

    //score
    public GameObject countDownPanel;
    public Text countdownText;
    public float timeScaleDuringDelay;
    /// <summary>
    /// totalScore and photosTaken change only through AddSightsScore.
    /// </summary>
    private int totalScore = 0;
    public GameObject scoreDisplayPanel;
    public Text totalScoreText;
    private int photosTaken = 0;

    //fade
    public Image fadeGraphic;
    public float timeToFadeInOrOut;
    private float timeLeft;
    public float timeTillBeginFadeOut;

    // Use this for initialization
    private void Start()
    {
        Time.timeScale = timeScaleDuringDelay;
        psycheProbeController.enabled = false;
        // All six constraints hold the probe completely still during the intro.
        psycheProbeBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ
            | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        spawnerController.enabled = false;

        scoreDisplayPanel.SetActive(false);
        countDownPanel.SetActive(false);
        StartCoroutine(nameof(FadeIn));
    }

    IEnumerator StartGameAfterDelay()
    {
        countDownPanel.SetActive(true);
        timeLeft = delayAtGameStart;
        
        // With a 3 second delay the text shows 3, 2, 1, then 0 for the final frame before timeLeft
        // drops below zero and the loop ends.
        while (timeLeft >= 0)
        {
            timeLeft -= Time.unscaledDeltaTime;
            countdownText.text = Mathf.CeilToInt(timeLeft).ToString();
            yield return null;
        }

        Time.timeScale = 1;

        psycheProbeController.enabled = true;
        // Only Y position stays unfrozen, so the probe can move vertically once play starts.
        psycheProbeBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ
            | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        spawnerController.enabled = true;

        scoreDisplayPanel.SetActive(true);
        countDownPanel.SetActive(false);
    }

    public void ResetLevel()
    {
        // Time.timeScale persists across scene loads, so it is set back to 1 before reloading.
        Time.timeScale = 1;
        SceneManager.LoadScene(nameOfThisLevel);
    }

    public void AddSightsScore(int photoScore)
    {
        totalScore += photoScore;
        totalScoreText.text = totalScore.ToString();
        photosTaken++;
    }

    public void ProbeDied()
    {
        StartCoroutine(nameof(FadeOut));
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSecondsRealtime(timeTillBeginFadeOut);

        float startTime = Time.unscaledTime;
        float timePassed;
        while (true)
        {
            timePassed = Time.unscaledTime - startTime;
            if (timePassed < timeToFadeInOrOut)
            {
                // Alpha rises linearly; halfway through a 2 second fade it is 0.5.
                fadeGraphic.color = new Color(0, 0, 0, timePassed / timeToFadeInOrOut);
                yield return null;
            }
            else
            {
                break;
            }

        }

        // Runs only after the fade completes, passing the final score and photo count.
        photoHandler.TryEndGameSession(totalScore, photosTaken);
    }
    IEnumerator FadeIn()
    {
        float timePassed = 0;
        while (true)
        {
            timePassed += Time.unscaledDeltaTime;
            if (timePassed < timeToFadeInOrOut)
            {
                fadeGraphic.color = new Color(0, 0, 0, 1- timePassed / timeToFadeInOrOut);
                yield return null;
            }
            else
            {
                break;
            }

        }

        // The countdown begins only once the fade-in has finished.
        StartCoroutine(nameof(StartGameAfterDelay));
    }
}
