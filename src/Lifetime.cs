/*
 * Destroys its GameObject lifeTime scaled seconds after Start, so a value set right after
 * instantiation still takes effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lifetime : MonoBehaviour
{
    [HideInInspector]
    public float lifeTime = 5;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(nameof(DestroyAfterLife));
    }

    IEnumerator DestroyAfterLife()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
    
}
