/*
 * Spawns obstacles at a fixed interval and, every few spawns, a sight instead, parenting each to
 * the asteroid object. A coroutine started in Start waits secondsTillFirstSpawn, then calls
 * SpawnNextFeature every secondsBetweenSpawns. The spawnsTillNextSight countdown picks sight or
 * obstacle, and each sight resets it randomly and shows a display that a second coroutine hides
 * after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeatureSpawner : MonoBehaviour
{
    public GameObject[] obstaclePrefabs;
    public GameObject[] sightPrefabs;
    public float secondsBetweenSpawns;
    public float secondsTillFirstSpawn;
    public GameObject asteroidObject;
    public float obstacleLifetime;

    public float featureHeightVariability = 0f;
    public float featureSizeVariability = 0f;

    public int spawnsBetweenSightsMin = 5;
    public int spawnsBetweenSightsMax = 8;
    public int startingSpawnsTillSight = 10;
    private int spawnsTillNextSight;

    public GameObject incomingSightDisplay;
    public float incomingSightSignDuration;

    // Use this for initialization
    public void Start()
    {
        spawnsTillNextSight = startingSpawnsTillSight;
        incomingSightDisplay.SetActive(false);
        StartCoroutine(nameof(SpawnFeaturesRepeatedly));
    }

    IEnumerator SpawnFeaturesRepeatedly()
    {
        yield return new WaitForSeconds(secondsTillFirstSpawn);
        while (true)
        {
            SpawnNextFeature();
            yield return new WaitForSeconds(secondsBetweenSpawns);
        }
    }

    

    public void SpawnNextFeature()
    {
        GameObject prefabToSpawn = null;
        GameObject newObject = null;

        if (spawnsTillNextSight == 0)
        {
            int prefabIndex = Random.Range(0, sightPrefabs.Length);
            prefabToSpawn = sightPrefabs[prefabIndex];
            // Integer Random.Range excludes its upper bound, so the +1 makes
            // spawnsBetweenSightsMax reachable; 5 and 8 give 5 to 8 obstacles before the next
            // sight.
            spawnsTillNextSight = Random.Range(spawnsBetweenSightsMin, spawnsBetweenSightsMax + 1);

            incomingSightDisplay.SetActive(true);
            // Stopping first restarts the hide timer, so a sight spawned while the display is up
            // keeps it visible for the full duration.
            StopCoroutine(nameof(DisableSightDisplay));
            StartCoroutine(nameof(DisableSightDisplay));

            newObject = Instantiate(prefabToSpawn, Vector3.zero, prefabToSpawn.transform.rotation);
        }
        else
        {
            int prefabIndex = Random.Range(0, obstaclePrefabs.Length);
            prefabToSpawn = obstaclePrefabs[prefabIndex];

            spawnsTillNextSight--;

            newObject = Instantiate(prefabToSpawn, Vector3.zero, prefabToSpawn.transform.rotation);

        }
            
        newObject.transform.parent = asteroidObject.transform;

        // A variability of 0.2 multiplies the local scale by a factor between 0.8 and 1.2.
        float scaleFactor = Random.Range(1 - featureSizeVariability, 1 + featureSizeVariability);
        newObject.transform.localScale *= scaleFactor;

        newObject.transform.position = transform.position;
        float heightFactor = Random.Range(-featureHeightVariability, featureHeightVariability);
        newObject.transform.position += this.transform.up * heightFactor;
        // Adds the spawner's Euler angles to the prefab's own.
        newObject.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + prefabToSpawn.transform.rotation.eulerAngles);

        // Setting lifeTime right after Instantiate takes effect because Lifetime reads it in
        // Start, which runs later; sights get obstacleLifetime too.
        Lifetime lifetime = newObject.GetComponent<Lifetime>();
        if (lifetime)
        {
            lifetime.lifeTime = obstacleLifetime;
        }
    }

    IEnumerator DisableSightDisplay()
    {
        yield return new WaitForSeconds(incomingSightSignDuration);
        incomingSightDisplay.SetActive(false);
    }
}
