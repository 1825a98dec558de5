/*
 * Plays the assigned AudioSource whenever the Button on the same object is clicked; with no
 * AudioSource assigned, a click stays silent.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{

    public AudioSource _audio;

    private Button _button;
    // Use this for initialization
    void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(onClick);
    }

    private void onClick()
    {
        if (_audio != null)
        {
            _audio.Play();
        }
    }
}
