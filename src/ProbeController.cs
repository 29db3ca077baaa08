/*
 * Drives the probe: a button or mouse release sets its velocity to a fixed boost, a photo attempt
 * raycasts down for a sight and passes the result to the photography handler and level manager,
 * and entering any trigger kills it once. Start must find or create the handler before any photo
 * is taken.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProbeController : MonoBehaviour
{
    public LevelManager levelManager;

    public string boostUpwardsAxis;
    public Vector3 boostVelocity;
    public GameObject deathActivatedUIComponent;
    private Rigidbody probeBody;

    public LayerMask detectObstacleMask;
    public LayerMask detectSightMask;
    private bool obstacleUnderneath;

    public bool forcePhoto;

    public PhotographyHandler photographyHandler;
    public GameObject photographyHandlerPrefab;

    // Start is called before the first frame update
    void Start()
    {
        if (!probeBody) probeBody = GetComponent<Rigidbody>();

        obstacleUnderneath = false;

        // Reuses the persistent handler from an earlier scene, else creates one, and shares it
        // with the level manager.
        photographyHandler = FindObjectOfType<PhotographyHandler>();
        if(photographyHandler == null)
        {
            //Needs to be created manually on start
            var phObj = Instantiate(photographyHandlerPrefab);
            photographyHandler = phObj.GetComponent<PhotographyHandler>();
        }

        levelManager.photoHandler = photographyHandler;
    }

    private bool isDying = false;

    // Update is called once per frame
    void Update()
    {
        if (isDying) return;

        if (Input.GetButtonUp(boostUpwardsAxis) || Input.GetMouseButtonUp(0))
        {
            // Replaces rather than adds velocity, so each boost gives the same upward speed
            // however fast the probe was falling.
            probeBody.velocity = boostVelocity;
        }
    }

    // Called by the photo taking spot once it has reached a certain position
    public void TryToPhotograph(bool forceThrough)
    {
        RaycastHit hit;
        // With forceThrough and no hit, hit keeps its default with a null collider, so the photo
        // is taken with no sight and scores 0.
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 10.0f, detectSightMask) || forceThrough)
        {
            //Disable sight once photographed
            if(hit.collider != null)
            {
                hit.collider.gameObject.GetComponent<Sight>().Photographable = false;
            }

            var photoScore = photographyHandler.TakePhoto(gameObject, hit.collider != null ? hit.collider.gameObject : null);
            levelManager.AddSightsScore(photoScore);
        } else
        {
            Debug.Log("No sight to take a photograph of.");
        }


    }

    // Handle the probe dying and disabling everything
    public void OnTriggerEnter(Collider other)
    {
        if (isDying) return;
        print("TriggerEnter");
        deathActivatedUIComponent.SetActive(true);
        isDying = true;

        // Hitting the surface or an obstacle freezes time; any other trigger slows time and lets
        // the probe drift and spin freely.
        if (other.tag.Equals("AsteroidSurface") || other.tag.Equals("SpawnedObstacle"))
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 0.5f;
            probeBody.useGravity = false;
            probeBody.constraints = RigidbodyConstraints.None;
            probeBody.velocity = new Vector3(-0.5f, 1, 0);
        }
        
        levelManager.ProbeDied();
    }



}
