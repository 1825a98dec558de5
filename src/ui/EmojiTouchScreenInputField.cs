using UnityEngine.UI;

namespace ui
{
  /// <summary>
  /// The input field players type letters, lectures and names into; it takes emoji from the
  /// touch screen keyboard.
  /// </summary>
  public class EmojiTouchScreenInputField : InputField
  {
  }
}
