/*
 * Reveals the logo characters one at a time, half a second apart, starting half a second after
 * Start; with four characters, the last appears after 2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Logo : MonoBehaviour {

    [SerializeField]
    private GameObject[] logoCharacters;

	// Use this for initialization
	void Start ()
    {
        StartCoroutine(showLogo());
	}

    private IEnumerator showLogo()
    {
        int i = 0;
        while(i < logoCharacters.Length)
        {
            yield return new WaitForSeconds(0.5f);
            logoCharacters[i].SetActive(true);
            ++i;
        }
    }
}
