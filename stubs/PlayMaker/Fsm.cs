// Stand-in for PlayMaker (HutongGames.PlayMaker): the finite state machine that runs a graph's state actions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>An event edge: sending EventName while in the owning state moves to ToState.</summary>
    [Serializable]
    public class FsmTransition
    {
        public string EventName;
        public string ToState;

        public FsmTransition() { }
        public FsmTransition(string eventName, string toState) { EventName = eventName; ToState = toState; }
    }

    /// <summary>A state: its actions run OnEnter on entry; when all have finished, FINISHED is sent.</summary>
    [Serializable]
    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        public FsmTransition[] Transitions = new FsmTransition[0];
        public Fsm Fsm { get; internal set; }

        public FsmState() { }
        public FsmState(string name, params FsmStateAction[] actions) { Name = name; Actions = actions; }
    }

    /// <summary>The machine: states, global transitions, variables; one active state at a time.</summary>
    [Serializable]
    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";

        private FsmState[] _states = new FsmState[0];

        public FsmState[] States
        {
            get { return _states; }
            set { _states = value ?? new FsmState[0]; if (_owner != null) Owner = _owner; }
        }
        public FsmTransition[] GlobalTransitions = new FsmTransition[0];
        public string StartState;
        public FsmVariables Variables = new FsmVariables();

        private PlayMakerFSM _owner;

        /// <summary>Setting the owner initialises every state's actions (Fsm, State, Owner), as PlayMaker's Init does.</summary>
        public PlayMakerFSM Owner
        {
            get { return _owner; }
            internal set
            {
                _owner = value;
                foreach (FsmState s in States)
                {
                    s.Fsm = this;
                    foreach (FsmStateAction action in s.Actions) action.Init(this, s);
                }
            }
        }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : null; } }
        public bool Started { get; private set; }
        public bool Finished { get; private set; }

        // States entered from inside an action's OnEnter are queued so one entry completes first.
        private readonly Queue<FsmState> _pending = new Queue<FsmState>();
        private bool _switching;

        public FsmState GetState(string stateName)
        {
            foreach (FsmState s in States) if (s.Name == stateName) return s;
            return null;
        }

        /// <summary>Enters the start state (the first state when none is named).</summary>
        public void Start()
        {
            Started = true;
            Finished = false;
            FsmState start = GetState(StartState) ?? (States.Length > 0 ? States[0] : null);
            if (start != null) SwitchState(start);
        }

        /// <summary>Exits the active state and stops; no state is active afterwards.</summary>
        public void Stop()
        {
            _pending.Clear();
            if (ActiveState != null) ExitState(ActiveState);
            ActiveState = null;
            Started = false;
            Finished = true;
        }

        /// <summary>Sends an event: the active state's transition for it, else a global one, is taken.</summary>
        public void Event(string eventName)
        {
            if (!Started || string.IsNullOrEmpty(eventName)) return;
            string target = null;
            if (ActiveState != null)
                foreach (FsmTransition t in ActiveState.Transitions) if (t.EventName == eventName) { target = t.ToState; break; }
            if (target == null)
                foreach (FsmTransition t in GlobalTransitions) if (t.EventName == eventName) { target = t.ToState; break; }
            FsmState to = target != null ? GetState(target) : null;
            if (to != null) SwitchState(to);
        }

        public void SwitchState(FsmState toState)
        {
            if (toState == null) return;
            // The first transition asked for while a state is being entered wins, as in PlayMaker.
            if (_switching && _pending.Count > 0) return;
            _pending.Enqueue(toState);
            if (_switching) return;
            _switching = true;
            try
            {
                while (_pending.Count > 0)
                {
                    FsmState next = _pending.Dequeue();
                    if (ActiveState != null) ExitState(ActiveState);
                    ActiveState = next;
                    EnterState(next);
                }
            }
            finally { _switching = false; }
        }

        private void EnterState(FsmState state)
        {
            state.Fsm = this;
            foreach (FsmStateAction action in state.Actions)
            {
                action.Init(this, state);
                action.Finished = false;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                // Once a transition is asked for, the state's later actions are not entered.
                if (ActiveState != state || !Started || _pending.Count > 0) break;
                action.Entered = true;
                action.OnEnter();
            }
            CheckFinished(state);
        }

        private void ExitState(FsmState state)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Entered) continue;
                action.Entered = false;
                action.OnExit();
            }
        }

        /// <summary>When every action of the active state has finished, FINISHED is sent.</summary>
        internal void CheckFinished(FsmState state)
        {
            if (ActiveState != state || !Started) return;
            foreach (FsmStateAction action in state.Actions) if (!action.Finished) return;
            Event(FinishedEvent);
        }

        /// <summary>Runs OnUpdate of the active state's unfinished actions (each frame while enabled).</summary>
        internal void Update()
        {
            if (!Started || ActiveState == null) return;
            FsmState state = ActiveState;
            foreach (FsmStateAction action in state.Actions)
                if (action.Entered && !action.Finished && ActiveState == state) action.OnUpdate();
        }
    }

    /// <summary>One action of a state: OnEnter on entry, Finish when its work is done.</summary>
    [Serializable]
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; private set; }
        public FsmState State { get; private set; }
        public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }
        public bool Finished { get; internal set; }
        public bool Entered { get; internal set; }

        internal void Init(Fsm fsm, FsmState state) { Fsm = fsm; State = state; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        public void Finish()
        {
            Finished = true;
            if (Fsm != null && State != null) Fsm.CheckFinished(State);
        }
    }
}
