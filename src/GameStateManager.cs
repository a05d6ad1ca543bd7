/*
 * Central game-flow singleton that survives scene loads and holds the static isPlaying flag read
 * by the player, scoring and scrolling scripts. startGame opens a run. gameOver freezes the
 * player, hides the environment, resets the kill wall and shows the name entry screen. The submit
 * button checks the name, posts the score, then shows the downloaded list. Restart resets the
 * camera, player and environment, then hides the score screen. Update caches the kill wall's x
 * each frame for ObjectAutoClean.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class GameStateManager : MonoBehaviour
{
    [SerializeField] public static bool isPlaying;
    [SerializeField] GameObject mainmenu;
    public float killwallPos;

    [SerializeField] GameObject scoreScreen;
    [SerializeField] GameObject cam;
    [SerializeField] GameObject scoreSubmitscreen;
    [SerializeField] GameObject env;
    [SerializeField] GameObject player;
    [SerializeField] Text playername;
    [SerializeField] public Transform killwall;

    private static GameStateManager _instance;
    public static GameStateManager Instance { get { return _instance; } }

    /// <summary>
    /// A second instance destroys its own GameObject, so only the first remains reachable through
    /// Instance.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
        DontDestroyOnLoad(gameObject);
        isPlaying = false;
    }

    public void toggleMainmenu()
    {
        mainmenu.SetActive(!mainmenu.activeInHierarchy);

        // Only isPlaying decides the body type, so during a run the player stays dynamic whether
        // Escape opens or closes the menu.
        if (!isPlaying)
        {
            player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
        else
        {
            player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
    }

    public void toggleScorescreen()
    {
        scoreScreen.SetActive(!scoreScreen.activeInHierarchy);
    }

    public void buttonaction_highscorescreen()
    {

        // An empty name stops here, leaving the entry screen open.
        if (playername.text == "")
        {
            return;
        }

        // Rejects any character other than letters, digits, period, dollar sign or space, for
        // example a name containing a comma or semicolon.
        if (new Regex("[^A-Z0-9a-z.$ ]").IsMatch(playername.text))
        {
            Debug.Log("Weird character");
            return;
        }

        // The score is posted before the list is fetched, so the downloaded list can already
        // include this entry.
        Highscoresystem.Instance.sendHighscores();
        StartCoroutine(waitforhighscore());

        // Get Highscores
        Highscoresystem.Instance.getHighscores();

        scoreSubmitscreen.SetActive(false);
        scoreScreen.SetActive(true);
    }

    public void manageHighscores ()
    {
        isPlaying = false;

        scoreSubmitscreen.SetActive(true);
    }

    IEnumerator waitforhighscore()
    {
        yield return new WaitForSecondsRealtime(1);
    }


    private void Update()
    {
        killwallPos = killwall.position.x;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            toggleMainmenu();
        }
    }


    public void buttonaction_restart ()
    {
        cam.GetComponent<followpla>().resetCam();

        isPlaying = true;
        player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        // Fixed respawn point at x 6, y -1.5.
        player.transform.position = new Vector2(6, -1.5f);
        env.SetActive(true);
        // Reactivates spawned objects that ObjectAutoClean disabled during the last run.
        env.GetComponent<ObjectTracker>().enableChildren();

        // Clearing is needed because getHighscores appends to the existing text.
        Highscoresystem.Instance.clearHighscore();
        // Toggles rather than sets, relying on the score screen being visible after a submit so
        // that this call hides it.
        toggleScorescreen();
    }

    public void startGame()
    {
        mainmenu.SetActive(false);
        isPlaying = true;
        player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
    }

    public void gameOver()
    {
        player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        env.SetActive(false);
        // Moving the kill wall back to the origin restarts the reference point that
        // ObjectAutoClean measures against.
        killwall.position = new Vector2(0, 0);



        manageHighscores();
    }

    public void exitGame()
    {
        Application.Quit();
    }


}
