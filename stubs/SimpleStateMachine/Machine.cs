// Stand-in for SimpleStateMachine.Machine: runs one State at a time, with a delayed switch counted in game time.
namespace SimpleStateMachine
{
    public class Machine
    {
        public object obj;
        public State currentState { get; private set; }

        State pendingState;
        float pendingDelay;

        public Machine()
        {
        }

        public void Start(State first)
        {
            StartState(first);
        }

        // Exits the current state and enters the new one; a pending delayed switch is dropped.
        public void StartState(State state)
        {
            pendingState = null;
            if (currentState != null) currentState.OnStateExit();
            currentState = state;
            state.stateMachine = this;
            state.OnStateEnter();
        }

        // A delayed switch already pending keeps its time; later requests wait for it.
        internal void StartStateDelayed(State state, float delay)
        {
            if (pendingState != null) return;
            pendingState = state;
            pendingDelay = delay;
        }

        public void Update()
        {
            if (pendingState != null)
            {
                pendingDelay -= UnityEngine.Time.deltaTime;
                if (pendingDelay <= 0f) StartState(pendingState);
            }
            if (currentState != null) currentState.OnStateUpdate();
        }
    }
}
