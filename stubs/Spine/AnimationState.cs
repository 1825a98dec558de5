// Stand-in for the Spine runtime (Spine): AnimationState with tracks of TrackEntries, their
// timing, and the Event and Complete callbacks. A plain stand-in: no poses are computed.
//
// Timing: Update(delta) advances each track's entry by delta x the entry's TimeScale (the caller,
// SkeletonAnimation, has already applied its own timeScale). An animation's events fire when the
// entry's time passes them (a looping entry fires them in every cycle). A one-shot entry fires
// Complete once when it reaches its duration and then holds at its end; a looping entry fires
// Complete at the end of every cycle. SetAnimation replaces a track's entry at once, without a
// Complete for the old one; when a listener does so from inside Event or Complete, the replaced
// entry is not processed any further. Everything runs inside Update, on the caller's thread.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public readonly SpineAnimation animation;
        public SpineAnimation Animation => animation;
        public int TrackIndex { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1;
        /// <summary>The animation's duration.</summary>
        public float AnimationEnd => animation.Duration;

        internal float cycleTime;   // time within the current cycle
        internal bool completed;    // a one-shot that reached its end

        internal TrackEntry(int trackIndex, SpineAnimation animation, bool loop)
        {
            TrackIndex = trackIndex;
            this.animation = animation;
            Loop = loop;
        }

        public override string ToString() => animation.name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public event TrackEntryEventDelegate Event;
        public event TrackEntryDelegate Complete;

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { this.data = data; }

        /// <summary>Plays an animation of the skeleton data on a track from its start, replacing the
        /// track's entry. An unknown animation throws, as Spine does.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks[trackIndex] = entry;
            UnityEngine.Debug.Log($"Spine: {data.Name} track {trackIndex} plays {animationName}{(loop ? " (loop)" : "")}");
            return entry;
        }

        /// <summary>The track's entry, or null when nothing was set on it.</summary>
        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public void Update(float delta)
        {
            if (delta <= 0) return;
            int count = tracks.Count;
            for (int i = 0; i < count; i++)
            {
                var entry = tracks[i];
                if (entry != null) Advance(entry, delta * entry.TimeScale);
            }
        }

        void Advance(TrackEntry entry, float delta)
        {
            if (delta <= 0) return;
            float duration = entry.AnimationEnd;
            if (!entry.Loop)
            {
                if (entry.completed) return;
                float to = entry.cycleTime + delta;
                bool ends = to >= duration;
                float from = entry.cycleTime;
                entry.cycleTime = Math.Min(to, duration);
                if (!FireEvents(entry, from, entry.cycleTime, ends)) return;
                if (ends)
                {
                    entry.completed = true;
                    Complete?.Invoke(entry);
                }
                return;
            }
            if (duration <= 0)
            {
                Complete?.Invoke(entry);
                return;
            }
            float remaining = delta;
            while (true)
            {
                float from = entry.cycleTime, to = from + remaining;
                if (to < duration)
                {
                    entry.cycleTime = to;
                    FireEvents(entry, from, to, false);
                    return;
                }
                entry.cycleTime = 0;
                remaining = to - duration;
                if (!FireEvents(entry, from, duration, true)) return;
                Complete?.Invoke(entry);
                if (!IsCurrent(entry)) return;
            }
        }

        /// <summary>Fires the events with from &lt;= time &lt; to (or &lt;= to at a cycle's end); false
        /// when a listener replaced the entry.</summary>
        bool FireEvents(TrackEntry entry, float from, float to, bool includeEnd)
        {
            foreach (var e in entry.animation.events)
            {
                if (e.Time < from) continue;
                if (e.Time > to || (e.Time == to && !includeEnd)) break;
                Event?.Invoke(entry, e);
                if (!IsCurrent(entry)) return false;
            }
            return IsCurrent(entry);
        }

        bool IsCurrent(TrackEntry entry) => GetCurrent(entry.TrackIndex) == entry;
    }
}
