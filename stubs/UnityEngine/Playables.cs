// Stand-in for Unity's Playables/Timeline and NavMesh: a director "plays" its timeline, which
// ends at once (raising stopped on the next frame); a NavMeshAgent walks straight to its destination.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct FrameData
    {
        public float deltaTime { get; set; }
        public float weight { get; set; }
    }

    public interface IPlayableBehaviour { }

    public class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public struct Playable
    {
        internal List<KeyValuePair<Playable, float>> inputs;
        internal object behaviour;

        public int GetInputCount() { return inputs == null ? 0 : inputs.Count; }
        public Playable GetInput(int index) { return inputs[index].Key; }
        public float GetInputWeight(int index) { return inputs[index].Value; }
        public void AddInput(Playable input, float weight)
        {
            if (inputs == null) inputs = new List<KeyValuePair<Playable, float>>();
            inputs.Add(new KeyValuePair<Playable, float>(input, weight));
        }
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private Playable _playable;

        public static ScriptPlayable<T> Create(T behaviour)
        {
            return new ScriptPlayable<T> { _playable = new Playable { behaviour = behaviour } };
        }

        public T GetBehaviour() { return (T)_playable.behaviour; }

        public static implicit operator Playable(ScriptPlayable<T> p) { return p._playable; }

        public static explicit operator ScriptPlayable<T>(Playable p) { return new ScriptPlayable<T> { _playable = p }; }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration { get; set; }
        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;
        public event Action<PlayableDirector> paused;

        public void Play()
        {
            state = PlayState.Playing;
            played?.Invoke(this);
            var runner = gameObject.GetComponent<DirectorRunner>() ?? gameObject.AddComponent<DirectorRunner>();
            runner.director = this;
        }

        public void Stop()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }

        /// <summary>
        /// Unity evaluates the timeline at the current time and applies it to the bound objects;
        /// this stub does nothing.
        /// </summary>
        public void Evaluate() { }

        /// <summary>Ends the timeline on the frame after it started.</summary>
        private class DirectorRunner : MonoBehaviour
        {
            public PlayableDirector director;

            private void Update()
            {
                if (director != null && director.state == PlayState.Playing) director.Stop();
            }
        }
    }
}

namespace UnityEngine.AI
{
    public partial class NavMeshAgent : Behaviour
    {
        public bool isOnNavMesh { get; set; } = true;
        public bool isStopped { get; set; }
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// This is the straight-line distance from the agent to its destination, whereas Unity
        /// measures along the computed path.
        /// </summary>
        public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }

        /// <summary>
        /// Unity can return false and builds the path over later frames (pathPending); here the
        /// call always returns true and hasPath is set at once.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void Warp(Vector3 position) { transform.position = position; }
    }
}
