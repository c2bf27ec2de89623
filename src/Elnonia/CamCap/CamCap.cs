/*
 * Enumerations for camera capture settings: focus, flash and torch modes, an Android-specific
 * focus set, and flip and rotation options for copies.
 */
namespace Elnonia.CamCap
{
  public enum AndroidFocusModes
  {
    FOCUS_MODE_AUTO,
    FOCUS_MODE_CONTINUOUS_PICTURE,
    FOCUS_MODE_CONTINUOUS_VIDEO
  }

  public enum CopyFlip
  {
    None,
    Horisontal
  }

  public enum CopyRotate
  {
    None,
    Left,
    Right
  }

  public enum FlashModes
  {
    Off,
    On,
    FlashModeAuto
  }

  public enum FocusModes
  {
    Off,
    Autofocus,
    ContAutoFocus
  }

  public enum TorchModes
  {
    Off,
    On,
    Auto
  }
}
