/*
 * Plays the FadeIn and FadeOut clips of the attached Animation, reactivating the object before
 * fading in so the clip can run.
 */
using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class Fader : MonoBehaviour
{

    public void FadeIn()
    {
        gameObject.SetActive(true);
        var animation = GetComponent<Animation>();
        animation.Play("FadeIn");
    }

    public void FadeOut()
    {
        var animation = GetComponent<Animation>();
        animation.Play("FadeOut");
    }

    /// <summary>
    /// Hides the object 0.5 seconds after the coroutine starts.
    /// </summary>
    private IEnumerator FinishFader()
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
