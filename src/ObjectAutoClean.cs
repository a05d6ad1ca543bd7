/*
 * Deactivates this object once it falls 15 units behind the kill wall.
 */
using UnityEngine;

public class ObjectAutoClean : MonoBehaviour
{

    public float distanceDiff;
    private void Update()
    {
        distanceDiff = transform.position.x - GameStateManager.Instance.killwallPos;
        // With the kill wall at x 40, any object at x 25 or less is switched off, not destroyed,
        // so ObjectTracker can reactivate it.
        if (distanceDiff <= -15)
        {
            gameObject.SetActive(false);
        }
    }
}
