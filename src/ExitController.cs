using UnityEngine;

/// <summary>
/// Android stores: once init() ran, the back key (Escape) quits the game.
/// </summary>
public class ExitController : MonoBehaviour
{
    private static ExitController _instance;
    private bool _isInit = false;

    public static ExitController Instance
    {
        get
        {
            // Unity null: a destroyed controller is made again.
            if (_instance == null)
            {
                _instance = new GameObject("ExitController").AddComponent<ExitController>();
            }
            return _instance;
        }
    }

    public void init()
    {
        _isInit = true;
    }

    void Update()
    {
        if (_isInit && Input.GetKeyDown("escape"))
        {
            Application.Quit();
        }
    }
}
