/*
 * Exposes a StateMachine<T> from any type implementing this interface.
 */
namespace StateMachine
{
  public interface IStateful<T>
  {
    StateMachine<T> GetStateMachine();
  }
}
