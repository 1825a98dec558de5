// Stand-in for the Spine runtime (Spine.Unity): the SkeletonRenderer and SkeletonAnimation
// components. A plain stand-in: nothing is drawn; the components keep the skeleton and its
// AnimationState and advance them with the frame loop.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton _skeleton;
        bool warned;

        /// <summary>Created from skeletonDataAsset on first use (or in Awake); null without data.</summary>
        public Skeleton skeleton => Initialize(false) ? _skeleton : null;
        public Skeleton Skeleton => skeleton;

        protected virtual void Awake() => Initialize(true);

        /// <summary>Would rebuild the mesh from the skeleton's pose; there is no mesh.</summary>
        public virtual void LateUpdate() => Initialize(true);

        /// <summary>Creates the skeleton (and state) from the data once; quiet while the data is
        /// still to be set, an error when a caller needs the skeleton and there is none.</summary>
        protected bool Initialize(bool quiet)
        {
            if (_skeleton != null) return true;
            if (skeletonDataAsset == null)
            {
                if (!quiet && !warned) Debug.LogError($"Spine: {name} has no skeletonDataAsset");
                warned |= !quiet;
                return false;
            }
            _skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData());
            OnInitialized(skeletonDataAsset.GetSkeletonData());
            return true;
        }

        protected virtual void OnInitialized(SkeletonData data) { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        /// <summary>The animation played on track 0 from the start (serialized; "idle" unless set).</summary>
        [SerializeField] protected string _animationName = "idle";
        /// <summary>Whether AnimationName's animation loops.</summary>
        public bool loop = true;
        /// <summary>Multiplies every Update's delta time.</summary>
        public float timeScale = 1;
        AnimationState _state;

        public AnimationState state => Initialize(false) ? _state : null;

        /// <summary>The name of track 0's animation; setting it plays that animation with loop.</summary>
        public string AnimationName
        {
            get => state?.GetCurrent(0)?.Animation.Name;
            set
            {
                _animationName = value;
                state?.SetAnimation(0, value, loop);
            }
        }

        protected override void OnInitialized(SkeletonData data)
        {
            _state = new AnimationState(data);
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        void Update() => Update(Time.deltaTime);

        public void Update(float deltaTime)
        {
            if (!Initialize(true)) return;
            _state.Update(deltaTime * timeScale);
        }
    }
}
