/*
 * Shows a particle effect while boost mode is on, following the game model's BoostModeActivated
 * event.
 */
using UnityEngine;

public class BoostModeEffect : MonoBehaviour
{
    [SerializeField]
    private MainController _mainController;

    private ParticleSystem _particleSystem;
    // Use this for initialization
    void Start()
    {
        _mainController.GameModel.BoostModeActivated.AddListener(onBoostModeActivated);
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void onBoostModeActivated(bool isEnabled)
    {
        if(isEnabled)
        {
            _particleSystem.Play();
        }
        else
        {
            // Clearing before pausing removes particles already emitted, including those of child
            // systems, so none stay frozen on screen.
            _particleSystem.Clear(withChildren:true);
            _particleSystem.Pause();
            
        }
    }

}
