/*
 * Holds one state's callbacks for StateMachine<T> and can only be made through Build; a null
 * callback is skipped. Equality is by reference, so two states with the same name are still
 * different keys in a Transition's sets.
 */
using System;

namespace StateMachine
{
  /// <summary>
  /// A named state; each of the four callbacks is optional and receives the machine's owner.
  /// </summary>
  public class State<T>
  {
    private readonly Action<T> onEnter;
    private readonly Action<T> onUpdate;
    private readonly Action<T> onExit;
    private readonly Action<T> onBack;
    private readonly string name;

    private State(Action<T> onEnter, Action<T> onUpdate, Action<T> onExit, Action<T> onBack, string name)
    {
      this.onEnter = onEnter;
      this.onUpdate = onUpdate;
      this.onExit = onExit;
      this.onBack = onBack;
      this.name = name;
    }

    public static State<T> Build(Action<T> onEnter, Action<T> onUpdate, Action<T> onExit, Action<T> onBack, string name)
    {
      return new State<T>(onEnter, onUpdate, onExit, onBack, name);
    }

    /// <summary>
    /// StateMachine runs Enter, Update and Exit itself but never GoBack, which runs only when
    /// called directly.
    /// </summary>
    public void GoBack(T owner)
    {
      if (onBack != null) onBack(owner);
    }

    internal void Enter(T owner)
    {
      if (onEnter != null) onEnter(owner);
    }

    internal void Update(T owner)
    {
      if (onUpdate != null) onUpdate(owner);
    }

    internal void Exit(T owner)
    {
      if (onExit != null) onExit(owner);
    }

    public override string ToString()
    {
      return name;
    }
  }
}
