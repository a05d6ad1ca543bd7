// Stand-in for the engine's UI text.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
}
