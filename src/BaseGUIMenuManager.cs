/*
 * Abstract menu screen whose Show first starts the menu manager's coroutine barrier and then calls
 * the subclass's OnShow.
 */
using UnityEngine;

public abstract class BaseGUIMenuManager : MonoBehaviour {
    public void Show() {
        GUIMenuManager.Instance.StartCoroutineBarrier();
        OnShow();
    }
	public abstract void OnShow();
	public abstract void Hide();
    public abstract void OnStart();
    protected abstract void Update();
}
