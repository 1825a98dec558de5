// Stand-in for DOTween (DG.Tweening): transform position tweens along one axis with an ease.
// A plain stand-in: like the plug-in, a hidden "[DOTween]" GameObject updates every running
// tween once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InCirc, OutCirc }

    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal float duration, elapsed;
        internal bool done;

        /// <summary>Applies the tween at eased progress 0..1; false when its target is gone.</summary>
        internal abstract bool Apply(float t);

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            float p = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            if (!Apply(p >= 1 ? 1 : Evaluate(ease, p)) || p >= 1) done = true;
        }

        static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.OutQuad: return p * (2 - p);
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - p * p);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (p - 1) * (p - 1));
                default: return p;
            }
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>Moves one axis of a transform's world position from its value when the tween was
    /// made to the target.</summary>
    sealed class AxisMove : Tweener
    {
        readonly Transform target;
        readonly int axis;
        readonly float from, to;

        public AxisMove(Transform target, int axis, float to, float duration)
        {
            this.target = target;
            this.axis = axis;
            this.to = to;
            this.duration = duration;
            var p = target.position;
            from = axis == 0 ? p.x : p.y;
        }

        internal override bool Apply(float t)
        {
            if (target == null) return false;
            var p = target.position;
            float v = t >= 1 ? to : from + (to - from) * t;
            if (axis == 0) p.x = v; else p.y = v;
            target.position = p;
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) => DOTweenRunner.Add(new AxisMove(target, 0, endValue, duration));
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => DOTweenRunner.Add(new AxisMove(target, 1, endValue, duration));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    /// <summary>The hidden component that updates all running tweens each frame.</summary>
    sealed class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
                Debug.Log("DOTween: initialized");
            }
            instance.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray()) t.Step(Time.deltaTime);
            tweens.RemoveAll(t => t.done);
        }
    }
}
