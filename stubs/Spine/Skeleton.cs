// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton instance with its skin and
// bones. A plain stand-in: bones keep the offset the placeholder data gives them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Skeleton
    {
        internal SkeletonData Data { get; }
        public Skin Skin { get; private set; }
        readonly Dictionary<string, Bone> bones;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Skin = new Skin(data.skins[0]);
            bones = data.bones.Values.ToDictionary(b => b.Name, b => new Bone(b));
        }

        /// <summary>Null when the skeleton has no bone of that name.</summary>
        public Bone FindBone(string boneName) => boneName != null && bones.TryGetValue(boneName, out var b) ? b : null;

        /// <summary>An unknown skin throws, as Spine does.</summary>
        public void SetSkin(string skinName)
        {
            if (!Data.skins.Contains(skinName)) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            if (Skin.Name == skinName) return;
            Skin = new Skin(skinName);
            UnityEngine.Debug.Log($"Spine: {Data.Name} wears skin {skinName}");
        }

        /// <summary>Puts the attachments of the current skin on the slots; there are no images to
        /// show, so nothing else changes.</summary>
        public void SetSlotsToSetupPose() { }
    }

    public class Skin
    {
        public string Name { get; }
        internal Skin(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public class BoneData
    {
        public string Name { get; }
        public float X { get; }
        public float Y { get; }
        internal BoneData(string name, float x, float y) { Name = name; X = x; Y = y; }
    }

    public class Bone
    {
        public BoneData Data { get; }
        /// <summary>The bone's position in skeleton space (the placeholder pose does not move).</summary>
        public float WorldX => Data.X;
        public float WorldY => Data.Y;
        internal Bone(BoneData data) { Data = data; }
        public override string ToString() => Data.Name;
    }
}

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        /// <summary>The bone's position in the world: the skeleton's transform position plus the bone's
        /// offset (scaled by the transform's scale, as Transform.TransformPoint does).</summary>
        public static UnityEngine.Vector3 GetWorldPosition(this Bone bone, UnityEngine.Transform transform)
            => transform.position + UnityEngine.Vector3.Scale(transform.lossyScale, new UnityEngine.Vector3(bone.WorldX, bone.WorldY, 0));
    }
}
