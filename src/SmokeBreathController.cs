/*
 * Plays the smoke breath particle effect whenever the Spine animation on the same object fires an
 * event named "breath_smoke". The handler is attached in Start, and other event names are ignored.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

[RequireComponent(typeof(SkeletonAnimation))]
public class SmokeBreathController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _smokeBreathParticleSystem;

    private SkeletonAnimation _animation;

    private const string breathSmokeEventName = "breath_smoke";

    private void Start()
    {
        _animation = GetComponent<SkeletonAnimation>();
        _animation.state.Event += handleSpineEvent;
    }

    private void handleSpineEvent (TrackEntry trackEntry, Spine.Event e)
    {
        switch (e.Data.Name) {
            case breathSmokeEventName:
                _smokeBreathParticleSystem.Play();
                break;
        }
    }
}
