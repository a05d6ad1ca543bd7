/*
 * Moves this object right at scrollspeed units per second, but only during a run.
 */
using UnityEngine;

public class SidescrollController : MonoBehaviour
{
    [SerializeField] Transform cam;
    public float scrollspeed;

    private void Update()
    {
        if (!GameStateManager.isPlaying)
        {
            return;
        }

        transform.Translate(Vector3.right * scrollspeed * Time.deltaTime);
    }
}
