/*
 * On Android, quits when Escape, the key Unity reports for the back button, is held.
 */
using UnityEngine;

public class SupportBackScript : MonoBehaviour
{
    private void FixedUpdate()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
