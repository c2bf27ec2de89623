using System;
using System.Collections.Generic;

namespace StateMachine
{
  /// <summary>
  /// Fluent rule: From(states…) or FromAny().Except(states…), then To(target) and When(condition).
  /// A null among the From states stands for "no state yet", the state of a machine built with a null initial state.
  /// </summary>
  public class Transition<T>
  {
    private readonly HashSet<State<T>> from = new HashSet<State<T>>();
    private readonly HashSet<State<T>> except = new HashSet<State<T>>();
    private bool fromAny;
    private Func<bool> condition;

    internal State<T> target { get; private set; }

    private Transition()
    {
    }

    public static Transition<T> From(params State<T>[] states)
    {
      Transition<T> transition = new Transition<T>();
      if (states != null)
      {
        foreach (State<T> state in states) transition.from.Add(state);
      }
      return transition;
    }

    public static Transition<T> FromAny()
    {
      Transition<T> transition = new Transition<T>();
      transition.fromAny = true;
      return transition;
    }

    public Transition<T> Except(params State<T>[] states)
    {
      if (states != null)
      {
        foreach (State<T> state in states) except.Add(state);
      }
      return this;
    }

    public Transition<T> To(State<T> state)
    {
      target = state;
      return this;
    }

    public Transition<T> When(Func<bool> condition)
    {
      this.condition = condition;
      return this;
    }

    internal bool Applies(State<T> current)
    {
      if (except.Contains(current)) return false;
      if (!fromAny && !from.Contains(current)) return false;
      return condition == null || condition();
    }
  }
}
