// Stand-in for Unity's UnityEngine.Animator: plays named states (one clip each, no curves), keeps parameters,
// and runs the current state's normalized time; the host adds states (with lengths) and StateMachineBehaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool keepAnimatorStateOnDisable;

        List<AnimationClip> states = new List<AnimationClip>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        [NonSerialized] AnimationClip current;
        [NonSerialized] float normalizedTime;
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] Dictionary<string, int> ints;
        [NonSerialized] Dictionary<string, float> floats;

        Dictionary<string, bool> Bools => bools ??= new Dictionary<string, bool>();
        Dictionary<string, int> Ints => ints ??= new Dictionary<string, int>();
        Dictionary<string, float> Floats => floats ??= new Dictionary<string, float>();

        // Host-facing: the controller's default state, entered when the animator is enabled with no state playing.
        public string defaultState;

        // Host-facing: a state of this name whose clip lasts length seconds (states not added last 1 second); a looping
        // clip starts over at its end (normalized time runs on past 1, as in Unity) and fires its events every loop.
        public void AddState(string name, float length = 1f, bool loop = false)
        {
            AnimationClip clip = FindState(name);
            if (clip != null)
                states.Remove(clip);
            states.Add(new AnimationClip(name, length) { isLooping = loop });
        }

        // Host-facing: an animation event of a state's clip (as the clip holds it): at time seconds, SendMessage(function).
        public void AddEvent(string stateName, float time, string function)
        {
            FindState(stateName).events.Add(new KeyValuePair<float, string>(time, function));
        }

        // Host-facing: a behaviour told of every state the animator enters.
        public void AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        // As in Unity, playing the state that already plays without a time does not restart it.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Enter(stateName, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return current == null ? new AnimatorStateInfo() : new AnimatorStateInfo(normalizedTime, current.length);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(current) };
        }

        public void SetBool(string name, bool value) { Bools[name] = value; }
        public bool GetBool(string name) { return Bools.TryGetValue(name, out bool v) && v; }
        public void SetInteger(string name, int value) { Ints[name] = value; }
        public int GetInteger(string name) { return Ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetFloat(string name, float value) { Floats[name] = value; }
        public float GetFloat(string name) { return Floats.TryGetValue(name, out float v) ? v : 0f; }

        internal override void EngineUpdate()
        {
            if (!enabled || current == null)
                return;
            float before = normalizedTime;
            if (current.length > 0f)
                normalizedTime += Time.deltaTime * speed / current.length;
            else
                normalizedTime = 1f;
            AnimationClip clip = current;
            foreach (KeyValuePair<float, string> e in clip.events.ToArray())
            {
                float at = clip.length > 0f ? e.Key / clip.length : 0f;
                bool crossed = clip.isLooping ? Mathf.Floor(normalizedTime - at) > Mathf.Floor(before - at) : at > before && at <= normalizedTime;
                if (crossed && current == clip)
                    gameObject.SendMessage(e.Value);
            }
        }

        void OnEnable()
        {
            if (current == null && !string.IsNullOrEmpty(defaultState))
                Enter(defaultState, float.NegativeInfinity);
        }

        // As in Unity, a disabled animator goes back to its default state unless it keeps its state.
        void OnDisable()
        {
            if (!keepAnimatorStateOnDisable)
                current = null;
        }

        AnimationClip FindState(string name)
        {
            foreach (AnimationClip clip in states)
                if (clip != null && clip.name == name)
                    return clip;
            return null;
        }

        void Enter(string stateName, float time)
        {
            bool noTime = float.IsNegativeInfinity(time);
            if (noTime && current != null && current.name == stateName)
                return;

            AnimationClip clip = FindState(stateName);
            if (clip == null) {
                clip = new AnimationClip(stateName, 1f);
                states.Add(clip);
            }
            current = clip;
            normalizedTime = noTime ? 0f : time;

            foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
                if (behaviour != null)
                    behaviour.OnStateMachineEnter(this, 0);
            foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
                if (behaviour != null)
                    behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }
    }
}
