/*
 * Shows the player's x position, rounded, as the score while a run is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scoremanager : MonoBehaviour
{
    [SerializeField] Text scoretext;
    float score;
    [SerializeField] Transform player;

    void Update()
    {

        if (!GameStateManager.isPlaying)
        {
            return;
        }

        // For example, x 12.6 displays as "13"; the text stays unchanged after the run stops.
        score = Mathf.Round(player.position.x);
        scoretext.text = score.ToString();
    }
}
