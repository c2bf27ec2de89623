/// <summary>
/// Marks a component that Camera2DPositioner moves on reposition, so its resting place is known only afterwards.
/// </summary>
public interface IKeepAtPositioner {
}
