// Stand-in for Unity's Animator and Animation (UnityEngine): record the state they were told to play; a played state is finished from the next frame.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        string state = "";
        float startTime;
        int playFrame = -1;
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; startTime = normalizedTime; playFrame = Time.frameCount; }
        /// <summary>
        /// Ignores layerIndex; Unity reports the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, normalizedTime = playFrame >= 0 && Time.frameCount > playFrame ? 1f : startTime };
        /// <summary>
        /// Ignored; Unity stores the parameter for the controller.
        /// </summary>
        public void SetBool(string n, bool v) { }
    }
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string n) => name == n;
    }
    public class AnimationClip : Object { }
    public class AnimationState
    {
        internal int playFrame;
        public float speed = 1f, normalizedTime;
    }
    public class Animation : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationState current;
        public AnimationState this[string name] { get { if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState(); return s; } }
        /// <summary>
        /// Ignores fadeLength and switches at once; Unity blends over that time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { current = this[name]; current.normalizedTime = 0f; current.playFrame = Time.frameCount; }
        void Update() { if (current != null && current.playFrame < Time.frameCount) current.normalizedTime = 1f; }
    }
}
