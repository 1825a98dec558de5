/*
 * Logs the href string passed to OnHrefClicked to the Unity console.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    void OnHrefClicked(string href)
    {
        Debug.Log("Href clicked: " + href);
    }
}
