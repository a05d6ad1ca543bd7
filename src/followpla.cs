/*
 * Zooms the orthographic camera out as the player moves right faster, and restores the default
 * size on reset.
 */
using UnityEngine;

public class followpla : MonoBehaviour
{
    Camera thiscam;
    float dist;

    [SerializeField] Rigidbody2D playerRigidbody;

    private void Awake()
    {
        thiscam = gameObject.GetComponent<Camera>();
    }

    private void Update()
    {
        // SmoothStep clamps its third argument to 1, so dist equals the player's x velocity; at a
        // velocity of 10 the size becomes 13.
        dist = Mathf.SmoothStep(5, playerRigidbody.velocity.x, 5);
        if (dist > 5)
        {
            // At 5 or below the size is left unchanged, so the view does not zoom back in until
            // resetCam runs.
            thiscam.orthographicSize = dist * 1.3f;
        }
    }

    public void resetCam ()
    {
        thiscam.orthographicSize = 5;
    }
}
