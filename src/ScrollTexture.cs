/*
 * Scrolls the material's main texture by scrollSpeed units per second, accumulating the offset
 * every frame.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    public Vector2 scrollSpeed;
    public Material localMaterial;
    private Vector2 offset;

    // Update is called once per frame
    void Update()
    {
        offset += scrollSpeed * Time.deltaTime;
        localMaterial.SetTextureOffset("_MainTex", offset);
    }
}
