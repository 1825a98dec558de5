/*
 * Plays a fixed timed slideshow on the GameSkins component. StartMovie moves its start button out
 * of view and starts a coroutine. After 3 seconds the coroutine steps through six pairs of skin
 * and background ids, 0.5 seconds apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovieMake : MonoBehaviour
{
    [SerializeField]
    private GameObject _movieStartButton; 
    [SerializeField]
    private GameSkins _gameSkins;

    public void StartMovie()
    {
        // Moves the button far outside the view instead of deactivating it.
        _movieStartButton.transform.position = new Vector3(10000,1000,0);
        StartCoroutine(PlayMovie());
    }
    /// <summary>
    /// Runs only as a coroutine and ends on the sixth pair without restoring the earlier skin or
    /// background.
    /// </summary>
    public IEnumerator PlayMovie()
    {
        yield return new WaitForSeconds(3);
        _gameSkins.SetSkin(1);
        _gameSkins.SetBackground(101);
        yield return new WaitForSeconds(0.5f);
        _gameSkins.SetSkin(2);
        _gameSkins.SetBackground(102);
        yield return new WaitForSeconds(0.5f);
        _gameSkins.SetSkin(6);
        _gameSkins.SetBackground(103);
        yield return new WaitForSeconds(0.5f);
        _gameSkins.SetSkin(3);
        _gameSkins.SetBackground(104);
        yield return new WaitForSeconds(0.5f);
        _gameSkins.SetSkin(4);
        _gameSkins.SetBackground(107);
        yield return new WaitForSeconds(0.5f);
        _gameSkins.SetSkin(5);
        _gameSkins.SetBackground(108);
    }
}
