/*
 * Spawns meteors at random points across a scaled mesh area and launches them along the area's
 * downward axis. After timeTillFirstMeteor one meteor spawns and a second coroutine starts
 * shortening the interval every ten seconds until it is clamped to the minimum. The main loop
 * reads timeBetweenMeteorSpawns at every wait, so each reduction applies to the next spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeteorSpawner : MonoBehaviour
{

    public GameObject meteorPrefab;
    public GameObject meteorSpawningArea;

    public float timeBetweenMeteorSpawns;
    public float timeTillFirstMeteor;
    public float reductionInTimeBetweenSpawnsPer10Seconds;
    public float minimumTimeBetweenMeteorSpawns;
    public float spawningSpeed;

    public float meteorLifetime;

    // Use this for initialization
    public void Start()
    {
        StartCoroutine(nameof(SpawnMeteorsRepeatedly));
    }

    IEnumerator SpawnMeteorsRepeatedly()
    {
        yield return new WaitForSeconds(timeTillFirstMeteor);
        SpawnMeteor();
        StartCoroutine(nameof(ReduceSpawnTimeEveryTenSeconds));
        while (true)
        {
            yield return new WaitForSeconds(timeBetweenMeteorSpawns);
            SpawnMeteor();
        }
    }

    private void SpawnMeteor()
    {
        Mesh spawnSpaceMesh = meteorSpawningArea.GetComponent<MeshFilter>().mesh;

        Bounds spawnRectangleBounds = spawnSpaceMesh.bounds;

        // Half the mesh bounds size times the area's local scale gives the extent on each side of
        // its position; a 10 unit mesh scaled 2 spans -10 to 10 on X.
        float minSpawnX = -meteorSpawningArea.transform.localScale.x * spawnRectangleBounds.size.x * 0.5f;
        float minSpawnZ = -meteorSpawningArea.transform.localScale.z * spawnRectangleBounds.size.z * 0.5f;

        float maxSpawnX = meteorSpawningArea.transform.localScale.x * spawnRectangleBounds.size.x * 0.5f;
        float maxSpawnZ = meteorSpawningArea.transform.localScale.z * spawnRectangleBounds.size.z * 0.5f;

        float randomXLocalPos = Random.Range(minSpawnX, maxSpawnX);
        float randomZLocalPos = Random.Range(minSpawnZ, maxSpawnZ);

        // Offsetting along the area's own right and forward axes keeps spawns in its plane even
        // when it is rotated.
        Vector3 spawnLocation = meteorSpawningArea.transform.position;
        spawnLocation += (randomXLocalPos * meteorSpawningArea.transform.right);
        spawnLocation += (randomZLocalPos * meteorSpawningArea.transform.forward);

        GameObject spawnedMeteor = Instantiate(meteorPrefab, spawnLocation, Quaternion.identity);
        Rigidbody meteorRB = spawnedMeteor.GetComponent<Rigidbody>();

        meteorRB.velocity = -meteorSpawningArea.transform.up * spawningSpeed;
        // Points the meteor's forward axis along its flight direction.
        meteorRB.transform.forward = meteorRB.velocity;
        meteorRB.angularVelocity = Vector3.forward * 10;

        spawnedMeteor.GetComponent<Lifetime>().lifeTime = meteorLifetime;
    }
    IEnumerator ReduceSpawnTimeEveryTenSeconds()
    {
        while (true)
        {
            yield return new WaitForSeconds(10);
            // With interval 3, reduction 0.5 and minimum 1, it reaches 1.0 at 40 seconds, but the
            // loop stops only at 50 seconds, when 0.5 is clamped back to 1.
            timeBetweenMeteorSpawns -= reductionInTimeBetweenSpawnsPer10Seconds;
            Debug.Log("Reducing meteor spawn time to " + timeBetweenMeteorSpawns);
            if (timeBetweenMeteorSpawns < minimumTimeBetweenMeteorSpawns)
            {
                timeBetweenMeteorSpawns = minimumTimeBetweenMeteorSpawns;
                break;
            }
        }
    }

}
