// Stand-in for PlayMaker's action base class (the PlayMaker asset is not available outside Unity): the FSM calls OnEnter, OnUpdate until Finish, and OnExit.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public FsmState State { get; internal set; }

        public Fsm Fsm
        {
            get { return State == null ? null : State.Fsm; }
        }

        public GameObject Owner
        {
            get { return Fsm == null ? null : Fsm.GameObject; }
        }

        public bool Finished { get; internal set; }

        public bool Entered { get; internal set; }

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            Finished = true;
        }
    }
}
