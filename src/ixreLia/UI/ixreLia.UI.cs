/*
 * Declares contracts and enums for touch and text UI. An ITouchable exposes its depth, visibility
 * and a hitTest on a Vector2 point. It receives TouchBegan, TouchMoved, TouchStationary and
 * TouchEnded calls and holds settable callbacks for click, double click and touch events. IText
 * pairs a text property with a textChanged event.
 */
namespace ixreLia.UI
{
  using System;
  using UnityEngine;

  /// <summary>
  /// Values are distinct powers of two, so gestures combine as bit flags, e.g. Swipe | Tap equals
  /// 17.
  /// </summary>
  [Flags]
  public enum GestureType
  {
    Swipe = 1,
    DoubleSwipe = 2,
    TrippleSwipe = 4,
    Pinch = 8,
    Tap = 16
  }

  public interface IText
  {
    event Action<string> textChanged;

    string text { get; set; }
  }

  public interface ITouchable
  {
    GameObject gameObject { get; }

    float depth { get; }

    bool visible { get; }

    bool hitTest(Vector2 point);

    void TouchBegan(TouchAndMouse touch);

    void TouchEnded(TouchAndMouse touch);

    void TouchMoved(TouchAndMouse touch);

    void TouchStationary(TouchAndMouse touch);

    Action<ITouchable, TouchAndMouse> onClick { get; set; }

    Action<ITouchable, TouchAndMouse> onDoubleClick { get; set; }

    Action<ITouchable, TouchAndMouse> onTouchDown { get; set; }

    Action<ITouchable, TouchAndMouse> onTouchUp { get; set; }

    Action<ITouchable, TouchAndMouse> onTouchMove { get; set; }

    Action<ITouchable, TouchAndMouse> onTouchStationary { get; set; }
  }

  public enum SwipeDirection
  {
    Left,
    Right,
    Up,
    Down,
    Other
  }

  public enum TTextAlign
  {
    Left,
    Justify,
    Right,
    Center
  }

  public enum TTextProvider
  {
    Field,
    Translation,
    OtherText
  }

  public enum TVerticalTextAlign
  {
    Top,
    Middle,
    Bottom
  }
}
