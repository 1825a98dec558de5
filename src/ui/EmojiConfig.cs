using UnityEngine;
using System.Collections.Generic;

namespace ui
{
  // Let's make the emoji complexity somewhat unlimited and allow the users to augment the emoji sets themselves.
  public class EmojiConfig : ScriptableObject
  {
    // The only requirement to a texture is that it should be a grid
    public Texture texture;
    /// <summary>
    /// The material used to draw emojis from the grid texture.
    /// </summary>
    public Material material;

    public string[] names;
    /// <summary>
    /// Matched by index with names: rects[i] is the cell for names[i].
    /// </summary>
    public Rect[] rects;

    // Emojis are most likely to increase text height. This factor is a correction for that.
    public float sizeFactor = 1.3f;
    public Color hrefColor = Color.blue;
    public bool doNotTintHrefText;

    // to lookup emojis faster.
    private Dictionary<string, int> map_;

    /// <summary>
    /// Built once on first read and then cached; it stays null while names is null.
    /// </summary>
    public Dictionary<string, int> map
    {
      get
      {
        if (map_ == null && names != null)
        {
          map_ = new Dictionary<string, int>();
          for (int i = 0; i < names.Length; ++i)
          {
            // A later duplicate name overwrites the earlier one, so the last index wins.
            map[names[i]] = i;
          }
        }
        return map_;
      }
    }
  }
}
