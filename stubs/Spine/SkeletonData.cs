// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton data read from placeholder JSON.
// A plain stand-in: no meshes, no images; a skeleton has bones, skins and timed animations.
//
// Placeholder skeleton data: src/Resources/spine/<name>.json, loaded with
// SkeletonDataAsset.Load("spine/<name>") (Resources.Load<TextAsset>, name without extension).
// {
//   "bones":      { "<bone>": [x, y], ... },   // the bone's offset from the skeleton's origin
//   "skins":      [ "<skin>", ... ],           // the first one is worn by a new skeleton
//   "animations": {
//     "<animation>": {
//       "duration": 1.5,                       // seconds
//       "events": [ { "name": "<event>", "time": 0.5, "string": "<optional string value>" } ]
//     }
//   }
// }
// Whether an animation loops is chosen by whoever plays it (SetAnimation's loop), as in Spine.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Spine
{
    public class SkeletonData
    {
        public string Name { get; }
        internal readonly Dictionary<string, BoneData> bones = new Dictionary<string, BoneData>();
        internal readonly List<string> skins = new List<string>();
        internal readonly Dictionary<string, SpineAnimation> animations = new Dictionary<string, SpineAnimation>();

        SkeletonData(string name) { Name = name; }

        internal SpineAnimation FindAnimation(string name) => name != null && animations.TryGetValue(name, out var a) ? a : null;

#pragma warning disable CS0649 // filled by Json.NET
        class Json
        {
            public Dictionary<string, float[]> bones;
            public List<string> skins;
            public Dictionary<string, JsonAnimation> animations;
        }

        class JsonAnimation
        {
            public float duration;
            public List<JsonEvent> events;
        }

        class JsonEvent
        {
            public string name;
            public float time;
            public string @string;
        }
#pragma warning restore CS0649

        internal static SkeletonData Parse(string name, string json)
        {
            var j = JsonConvert.DeserializeObject<Json>(json) ?? new Json();
            var data = new SkeletonData(name);
            foreach (var b in j.bones ?? new Dictionary<string, float[]>())
                data.bones[b.Key] = new BoneData(b.Key, b.Value.ElementAtOrDefault(0), b.Value.ElementAtOrDefault(1));
            data.skins.AddRange(j.skins ?? new List<string>());
            if (data.skins.Count == 0) data.skins.Add("default");
            var eventData = new Dictionary<string, EventData>();
            foreach (var a in j.animations ?? new Dictionary<string, JsonAnimation>())
            {
                var events = (a.Value.events ?? new List<JsonEvent>())
                    .Select(e => new Event(e.time, eventData.TryGetValue(e.name, out var d) ? d : eventData[e.name] = new EventData(e.name)) { stringValue = e.@string })
                    .OrderBy(e => e.Time).ToArray();
                data.animations[a.Key] = new SpineAnimation(a.Key, a.Value.duration, events);
            }
            return data;
        }
    }

    /// <summary>Spine's Animation. Named SpineAnimation here: the game's files import both Spine and
    /// UnityEngine and say "Animation" for UnityEngine.Animation, which one more "Animation" in
    /// Spine would make ambiguous.</summary>
    public class SpineAnimation
    {
        public readonly string name;
        public string Name => name;
        public float Duration { get; }
        internal readonly Event[] events;

        internal SpineAnimation(string name, float duration, Event[] events)
        {
            this.name = name;
            Duration = duration;
            this.events = events;
        }
    }

    public class EventData
    {
        public string Name { get; }
        internal EventData(string name) { Name = name; }
    }

    /// <summary>A key of an animation: its EventData, its time and its string value.</summary>
    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public string stringValue;

        internal Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public override string ToString() => Data.Name;
    }
}

namespace Spine.Unity
{
    /// <summary>The asset a SkeletonRenderer is set up with in the scene.</summary>
    public class SkeletonDataAsset : UnityEngine.ScriptableObject
    {
        public UnityEngine.TextAsset skeletonJSON;
        SkeletonData data;

        /// <summary>Setup member for the host: the placeholder data at a Resources path, e.g.
        /// "spine/ojisan".</summary>
        public static SkeletonDataAsset Load(string resourcePath)
        {
            var text = UnityEngine.Resources.Load<UnityEngine.TextAsset>(resourcePath);
            if (text == null) throw new ArgumentException("No skeleton data in Resources at " + resourcePath, nameof(resourcePath));
            var name = resourcePath.Split('/').Last();
            return new SkeletonDataAsset { skeletonJSON = text, name = name };
        }

        internal SkeletonData GetSkeletonData() => data ??= SkeletonData.Parse(name, skeletonJSON.text);
    }
}
