using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes one debug line at start to check that the console works.
/// </summary>
public class TestNoteText : MonoBehaviour
{
    public Button TestButton;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<GameConsole>().AddDebugText("test");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
