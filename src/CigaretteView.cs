using System;
using UnityEngine;
using DG.Tweening;
using Model;

public class ClaimFinishEvent : UnityEngine.Events.UnityEvent<Cigarette>
{
}

/// <summary>
/// Moves the item by hand each frame. Claim flies it in a straight line to a point and then
/// destroys it. Throw lands it on a point along a gravity arc.
/// </summary>
public class CigaretteView : MonoBehaviour
{
    public enum State
    {
        Claiming,
        Throwing,
        Idle,
    }

    public Sprite badCigaretteSprite;
    public Sprite goodCigaretteSprite;
    public ClaimFinishEvent ClaimFinishEvent = new ClaimFinishEvent();

    private State _state = State.Idle;
    private float _vx;
    private float _vy;
    private float _timer = 0;
    private const float throwTime = 0.5f;
    private const float moveTime = 0.25f;
    /// <summary>
    /// Gravity in world units per second squared. It is applied only while throwing.
    /// </summary>
    private const float g = 100;
    private Cigarette _cigarette;
    private SpriteRenderer _spriteRenderer;

    public Cigarette Cigarette
    {
        get { return _cigarette; }
    }

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        switch (_state)
        {
            case State.Throwing:
                Vector2 pos = transform.position;
                pos.x += _vx * Time.deltaTime;
                pos.y += _vy * Time.deltaTime;
                _vy -= g * Time.deltaTime;
                transform.position = pos;
                _timer -= Time.deltaTime;
                break;
            case State.Claiming:
                pos = transform.position;
                pos.x += _vx * Time.deltaTime;
                pos.y += _vy * Time.deltaTime;
                transform.position = pos;
                _timer -= Time.deltaTime;
                break;
        }
        // When Idle, _timer stays at or below zero, so this branch runs every idle frame and
        // simply keeps the state Idle.
        if (_timer <= 0)
        {
            if (_state == State.Claiming)
            {
                // Listeners get the item before the GameObject is destroyed at the end of the
                // frame.
                ClaimFinishEvent.Invoke(_cigarette);
                Destroy(gameObject);
            }
            else
            {
                _state = State.Idle;
            }
        }
    }

    public void Claim(Vector2 targetPos)
    {
        Vector3 pos = transform.position;
        // Constant speed that reaches the target in moveTime. For example, a 1-unit gap gives 4
        // units/s.
        _vx = (targetPos.x - pos.x) / moveTime;
        _vy = (targetPos.y - pos.y) / moveTime;
        _timer = moveTime;
        _state = State.Claiming;
    }

    public void SetCigarette(Cigarette cigarette)
    {
        _cigarette = cigarette;
    }

    public void Throw(Cigarette cigarette, Vector2 throwPos)
    {
        if (cigarette.Type == CigaretteType.Good)
        {
            _spriteRenderer.sprite = goodCigaretteSprite;
        }
        else
        {
            _spriteRenderer.sprite = badCigaretteSprite;
        }
        _cigarette = cigarette;
        Vector3 pos = transform.position;
        float duration = throwTime;
        _vx = (throwPos.x - pos.x) / duration;
        // The starting vertical speed is chosen so gravity brings the item to throwPos after
        // throwTime. At equal heights: 100 * 0.5 * 0.5 / 2 / 0.5 = 25 units/s upward.
        _vy = (throwPos.y - pos.y + g * duration * duration / 2) / duration;
        _timer = duration;
        _state = State.Throwing;
    }
}
