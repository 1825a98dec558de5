/*
 * Shows a heart image as filled or empty by swapping between two sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartView : MonoBehaviour
{

    [SerializeField]
    private Sprite offSprite;
    [SerializeField]
    private Sprite onSprite;

    private Image _image;

    /// <summary>
    /// The Image is fetched in Awake so SetIsFill works even if it is called before Start.
    /// </summary>
    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void SetIsFill(bool isFill)
    {
        if(isFill)
        {
            _image.sprite = onSprite;
        }
        else
        {
            _image.sprite = offSprite;
        }
    }

}
