/*
 * Once the probe is found, triggers a single photo attempt as soon as this area's x position drops
 * below photoTakingSpot plus 0.05.
 */
using UnityEngine;

public class PhotoTakingArea : MonoBehaviour
{
    public float photoTakingSpot;
    public ProbeController psycheProbeController;

    private bool hasActivated = false;

    private void Update()
    {
        if (hasActivated) return;

        if (psycheProbeController == null)
        {
            psycheProbeController = FindObjectOfType<ProbeController>();
            Debug.Log("PhotoTakingArea trying to find probe.");
        } else if (transform.position.x - photoTakingSpot < 0.05f)
        {
            psycheProbeController.TryToPhotograph(false);
            // Set whatever the attempt finds, so each area tries only once.
            hasActivated = true;
        }
    }
}
