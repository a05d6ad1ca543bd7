using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class HighScoreForm : MonoBehaviour
{

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
