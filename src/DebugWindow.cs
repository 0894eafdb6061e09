using UnityEngine;
using UnityEngine.UI;

public class DebugWindow : MonoBehaviour
{
    [SerializeField]
    private Text logText;

    public void Append(string log, bool newLine)
    {
        logText.text += newLine ? log + "\n" : log;
    }
}
