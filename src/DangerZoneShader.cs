/*
 * Post-processes each rendered camera image by blitting it through one of two materials, chosen by
 * the probe's world height.
 */
using UnityEngine;

public class DangerZoneShader : MonoBehaviour
{
    public Material lowDangerMaterial;
    public Material highDangerMaterial;

    public GameObject probeObject;
    public float dangerIncreaseThreshold;
    private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        Material toApply;
        // Strictly below the threshold picks the low material, while equal or above picks the high
        // one.
        if(probeObject.transform.position.y < dangerIncreaseThreshold)
        {
            toApply = lowDangerMaterial;
        }
        else
        {
            toApply = highDangerMaterial;
        }
        Graphics.Blit(sourceTexture, destTexture, toApply);
    }
}
