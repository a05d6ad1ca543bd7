/*
 * Ends the game when a collider tagged Player hits this object.
 */
using UnityEngine;

public class GameOverObject : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Player")
        {
            GameStateManager.Instance.gameOver();
        }
    }
}
