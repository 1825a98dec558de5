using UnityEngine.UI;

namespace ui
{
  /// <summary>
  /// A UI Text for text typed by players, which may hold emoji.
  /// </summary>
  public class EmojiText : Text
  {
  }
}
