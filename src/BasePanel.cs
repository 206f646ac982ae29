using UnityEngine;

/// <summary>
/// A panel under the Canvas, driven by UIManager's stack.
/// </summary>
public class BasePanel : MonoBehaviour
{
    public virtual void onEnter() { gameObject.SetActive(true); }
    public virtual void onPause() {}
    public virtual void onResume() {}
    public virtual void onExit() { gameObject.SetActive(false); }
}
