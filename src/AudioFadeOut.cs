using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AudioFadeOut
{
    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            // Linear fade: a start volume of 1.0 with FadeTime 2 drops by 0.5 per second.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;

            yield return null;
        }

        audioSource.Stop();
        // The starting volume is restored after Stop so the next play is not silent.
        audioSource.volume = startVolume;
    }
}
