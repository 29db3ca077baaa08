/*
 * Marks a sight as photographable or not; the property setter swaps both its material and its
 * layer, so the change shows on screen and changes which layer masks match it.
 */
using UnityEngine;

public class Sight : MonoBehaviour
{
    public Material photographableMaterial;
    public Material unphotographableMaterial;

    public int photographableLayer;
    public int unphotographableLayer;

    private bool photographable;
    public bool Photographable { get { return photographable; }
        set
        {
            photographable = value;
            if (photographable)
            {
                sightRenderer.material = photographableMaterial;
                gameObject.layer = photographableLayer;
            }
            else
            {
                sightRenderer.material = unphotographableMaterial;
                gameObject.layer = unphotographableLayer;
            }
        }
    }

    public Renderer sightRenderer;

    // Start is called before the first frame update
    public void Start()
    {
        // Goes through the setter so the starting material and layer are applied too.
        Photographable = true;
    }
}
