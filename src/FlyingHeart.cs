/*
 * Moves a heart along an inward spiral toward a target point, then calls back and destroys itself
 * when it arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class HeartCatchEvent : UnityEvent
{

}

public class FlyingHeart : MonoBehaviour
{

    private Action _onHeartCatch;
    private float _angle;
    private float _angularVelocity;
    private float _speed;
    private float _originalDistance;
    private float _distance;
    private Vector3 _targetPos;

    /// <summary>
    /// Distance shrinks at distance/time and the angle grows at rotation/time, so time is in
    /// seconds and is expected to be positive. The first position is set at once rather than
    /// waiting for Update.
    /// </summary>
    public void PlayAnimation(Vector2 targetPos, float distance, float time, float rotation, Action onHeartCatch)
    {
        _onHeartCatch = onHeartCatch;
        _angle = 0;
        _originalDistance = distance;
        _distance = distance;
        _speed = _distance / time;
        _angularVelocity = rotation / time;
        _targetPos = targetPos;
        updatePosition();
    }

    private void updatePosition()
    {
        if (_distance <= 0.5f)
        {
            _onHeartCatch();
            Destroy(gameObject);
            return;
        }

        _angle += _angularVelocity * Time.deltaTime;
        _distance -= _speed * Time.deltaTime;
        // Scale falls from 2 at the start to 1 at the target: with an original distance of 100, a
        // remaining 50 gives 1.5.
        float ratio = 1 + 1.0f * (_distance / _originalDistance);
        transform.localPosition = _targetPos + new Vector3(_distance * Mathf.Cos(_angle), _distance * Mathf.Sin(_angle));
        transform.localScale = new Vector3(ratio, ratio);
    }

    void Update()
    {
        updatePosition();
    }
}
