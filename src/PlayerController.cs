/*
 * Physics-driven player control that runs only while a run is active: it swaps the sprite by spin,
 * pushes sideways from the horizontal axis and applies a variable-height jump. Ground contact
 * restores jumping and lethal contact ends the game.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb;
    [SerializeField] bool canJump;
    [SerializeField] float jumptimer;
    [SerializeField] float jumpforce;
    [SerializeField] float angovelo;
    [SerializeField] Sprite[] playergfxopt;
    [SerializeField] SpriteRenderer rend;
    public float velo;
    // Start is called before the first frame update
    void Start()
    {
        canJump = true;   
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameStateManager.isPlaying)
        {
            return;
        }

        angovelo = rb.angularVelocity;
        // Angular velocity is in degrees per second, with negative meaning clockwise; anything
        // faster clockwise than -3 shows the second sprite.
        if (rb.angularVelocity >= -3)
        {
            rend.sprite = playergfxopt[0];
        }
        else
        {
            rend.sprite = playergfxopt[1];
        }

        
        // Sideways force is only added below 20 units per second of x velocity, which acts as a
        // soft speed cap.
        if (rb.velocity.x < 20)
        {
            rb.AddForce(new Vector2(Input.GetAxis("Horizontal") * 4.3f, 0));            
        }

        if (Input.GetKey(KeyCode.Space))
        {
            if (!canJump)
            {
                // Returning here also skips the key-release check, which is harmless because the
                // key is still held in this frame.
                return;
            }

            jumptimer += Time.deltaTime;
            // Holding Space for more than 0.5 seconds ends the jump, though the force below is
            // still applied in that frame.
            if (jumptimer > 0.5f)
            { 
                canJump = false;

            }

            // Upward force is added every held frame until y velocity reaches 16, so a longer
            // press gives a higher jump.
            if (rb.velocity.y < 16)
            {
                rb.AddForce(Vector2.up * jumpforce);
            }
            
        }
        
        if (Input.GetKeyUp(KeyCode.Space))
        {
            // Releasing Space locks further jumping until the next Ground collision; the timer
            // restarts for the next jump.
            canJump = false;
            jumptimer = 0;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Ground")
        {
            canJump = true;
        }

        if (collision.collider.tag == "Lethal")
        {
            GameStateManager.Instance.gameOver();
        }
    }

    public void setRBtype (RigidbodyType2D type)
    {
        rb.bodyType = type;
    }
}
