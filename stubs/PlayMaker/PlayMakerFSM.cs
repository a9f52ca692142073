// Stand-in for PlayMaker's FSM component (the PlayMaker asset is not available outside Unity): starts its Fsm on Start and updates it every frame while enabled.
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm _fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            _fsm.Owner = this;
            return _fsm;
        }
        set
        {
            _fsm = value ?? new Fsm();
            _fsm.Owner = this;
        }
    }

    public string ActiveStateName
    {
        get { return _fsm.ActiveStateName; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    private void Awake()
    {
        _fsm.Owner = this;
    }

    private void Start()
    {
        if (!_fsm.Started)
        {
            Fsm.Start();
        }
    }

    private void Update()
    {
        _fsm.Update();
    }
}
