/*
 * Puts a title and a body string into the cell's two Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpCell : MonoBehaviour
{

    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _bodyText;

    public void SetData(string title, string body)
    {
        _titleText.text = title;
        _bodyText.text = body;
    }

}
