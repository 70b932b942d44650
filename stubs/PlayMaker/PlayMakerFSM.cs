// Stand-in for PlayMaker's PlayMakerFSM component: holds an Fsm, starts it on Start, restarts it after a re-enable.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] private Fsm fsm = new Fsm();

    public Fsm Fsm { get { if (fsm.Owner != this) fsm.Owner = this; return fsm; } }
    public FsmVariables FsmVariables { get { return fsm.Variables; } }
    public string ActiveStateName { get { return fsm.ActiveStateName; } }

    private bool _started;

    private void Start()
    {
        _started = true;
        if (!fsm.Started) Fsm.Start();
    }

    private bool _restartPending;

    /// <summary>A re-enabled FSM starts again on its next update, unless it was started by then.</summary>
    private void OnEnable()
    {
        _restartPending = _started;
    }

    private void OnDisable()
    {
        if (fsm.Started) fsm.Stop();
    }

    private void Update()
    {
        if (_restartPending && !fsm.Started) Fsm.Start();
        _restartPending = false;
        Fsm.Update();
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }
}
