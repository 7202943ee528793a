// Stand-in for SimpleStateMachine.State: the base of a Machine's states, with enter/update/exit hooks.
namespace SimpleStateMachine
{
    public class State
    {
        public Machine stateMachine;

        public virtual void OnStateEnter()
        {
        }

        public virtual void OnStateUpdate()
        {
        }

        public virtual void OnStateExit()
        {
        }

        public void StartState(State state)
        {
            stateMachine.StartState(state);
        }

        public void StartStateDelayed(State state, float delay)
        {
            stateMachine.StartStateDelayed(state, delay);
        }
    }
}
