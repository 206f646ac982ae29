using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel stack: the top panel is the one that takes input.
/// </summary>
public class UIManager : Singleton_Normal<UIManager>
{
    private Stack<BasePanel> _panels = new Stack<BasePanel>();

    /// <summary>
    /// Pauses the top panel and enters the Canvas child named after the type.
    /// </summary>
    public void pushPanel(UIPanelType type)
    {
        if (_panels.Count > 0)
        {
            _panels.Peek().onPause();
        }
        BasePanel panel = GameObject.Find("Canvas").transform.Find(type.ToString()).GetComponent<BasePanel>();
        _panels.Push(panel);
        panel.onEnter();
    }

    public void popPanel()
    {
        if (_panels.Count == 0)
        {
            return;
        }
        _panels.Pop().onExit();
        if (_panels.Count > 0)
        {
            _panels.Peek().onResume();
        }
    }
}
