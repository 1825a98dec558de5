/*
 * Cycles the SpriteRenderer through the serialized sprites, switching once more than interval
 * seconds have passed and wrapping back to the first.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour
{
    [SerializeField]
    private float interval = 1.0f;
    [SerializeField]
    private Sprite[] sprites;

    private int _index = 0;
    private float _timer = 0;
    private SpriteRenderer _renderer;

    private void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (sprites == null || sprites.Length == 0) {
            return;
        }

        if (_index >= sprites.Length) {
            _index = 0;
        }

        // The first sprite only appears after the first interval, and the timer resets to 0,
        // dropping any overshoot. With an interval of 1.0, each sprite shows for just over a
        // second.
        _timer += Time.deltaTime;
        if (_timer > interval) {
            _renderer.sprite = sprites[_index];
            _timer = 0;
            _index++;
        }
    }
}
