/*
 * Hides the menu's own GameObject when Close is called, without destroying it.
 */
using UnityEngine;

public class TermChangeMenu : MonoBehaviour {

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
