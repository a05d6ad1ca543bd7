/*
 * Sends the player's name and score to a remote server as a form post and downloads the score list
 * into two text columns. Both calls are synchronous WebClient requests. Results are appended, so
 * callers clear the columns before a fresh fetch.
 */
using System.Net;
using UnityEngine;
using UnityEngine.UI;

public class Highscoresystem : MonoBehaviour
{
    [SerializeField] Text highscorer_name;
    [SerializeField] Text highscorer_score;
    [SerializeField] Text playername;
    [SerializeField] Text scorecounter;
    [SerializeField] string highscoreserver = "https://highscore.example";

    private WebClient client;

    private static Highscoresystem _instance;
    public static Highscoresystem Instance {get {return _instance;}}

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

        client = new WebClient();
        // The WebClient is created even on a duplicate instance, before its destruction takes
        // effect.
        DontDestroyOnLoad(gameObject);
    }

    public void clearHighscore ()
    {
        highscorer_score.text = "";
        highscorer_name.text = "";
    }
    public void getHighscores()
    {
        // The reply is a run of entries separated by '%', each holding a name and a score
        // separated by ';'. For "A;5%B;3%" the split gives "A;5", "B;3" and a trailing empty
        // string.
        var split = client.DownloadString(highscoreserver).Split('%');

        foreach (var s in split)
        {
            if (s == "")
            {
                // The first empty segment ends parsing, so the empty string left by a trailing '%'
                // adds nothing.
                return;
            }

            string[] data = s.Split(';');
            highscorer_name.text += data[0];
            highscorer_name.text += "\n";
            highscorer_score.text += data[1];
            highscorer_score.text += "\n";
        }
    }
    public void sendHighscores()
    {
        var data = new System.Collections.Specialized.NameValueCollection();
        data.Add("name", playername.text);
        data.Add("score", scorecounter.text);
        // Sent with the same fixed value on every submission.
        data.Add("id", "1337e");

        Debug.Log(SystemInfo.deviceUniqueIdentifier);

        using (var client = new WebClient())
        {
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            client.UploadValues(highscoreserver, "POST", data);
        }
    }
}
