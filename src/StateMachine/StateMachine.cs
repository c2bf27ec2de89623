using System.Collections.Generic;

namespace StateMachine
{
  /// <summary>
  /// State machine owned by T. Update() takes at most one transition, the first in the order added
  /// that applies to the current state, then runs the current state's update callback.
  /// </summary>
  public class StateMachine<T>
  {
    private readonly T owner;
    private readonly List<Transition<T>> transitions = new List<Transition<T>>();

    public State<T> State { get; private set; }
    public State<T> PrevState { get; private set; }

    public StateMachine(T owner, State<T> initialState)
    {
      this.owner = owner;
      State = initialState;
      if (initialState != null) initialState.Enter(owner);
    }

    public void AddTransitions(params Transition<T>[] transitions)
    {
      if (transitions == null) return;
      foreach (Transition<T> transition in transitions)
      {
        if (transition != null) this.transitions.Add(transition);
      }
    }

    public void Update()
    {
      for (int i = 0; i < transitions.Count; i++)
      {
        if (transitions[i].Applies(State))
        {
          ChangeState(transitions[i].target);
          break;
        }
      }
      if (State != null) State.Update(owner);
    }

    // Exit runs while State is still the old state; PrevState is set before the new state's Enter.
    private void ChangeState(State<T> next)
    {
      if (State != null) State.Exit(owner);
      PrevState = State;
      State = next;
      if (next != null) next.Enter(owner);
    }
  }
}
