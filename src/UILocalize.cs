/*
 * Keeps a UI Text label localized: it sets the text from _localizeKey, picks a font for the
 * current language, and refreshes both whenever the user model raises LanguageChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;
using UnityEngine.Events;

public class UILocalize : MonoBehaviour
{
    [SerializeField] private string _localizeKey;
    private Text _uiLabel;

    /// <summary>
    /// Tells Start whether OnEnable already subscribed; it stays false if no UserModel existed at
    /// that time.
    /// </summary>
    private bool _enabled = false;

    void Awake()
    {
        _uiLabel = GetComponent<Text>();
    }

    void Start()
    {
        // Retries the subscription when OnEnable ran before the UserModel was available.
        if (!_enabled)
        {
            OnEnable();
        }
    }

    void OnEnable()
    {
        if (!ModelManager.HasData<UserModel>())
        {
            return;
        }

        ModelManager.GetData<UserModel>().LanguageChanged.AddListener(updateText);
        updateText();
        _enabled = true;
    }

    void OnDisable()
    {
        ModelManager.GetData<UserModel>().LanguageChanged.RemoveListener(updateText);
        _enabled = false;
    }

    /// <summary>
    /// テキストを更新
    /// </summary>
    void updateText()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // An empty key keeps the label's existing text and only updates the font.
        if (_localizeKey != string.Empty)
        {
            _uiLabel.text = userModel.GetText(_localizeKey);
        }

        //Font変更
        string fontName = "fonts/latin/Itim-Regular";

        // Languages not listed keep the default latin font path, which is also the one used for
        // ja.
        switch (userModel.GetLanguage())
        {
            case "ja":
                fontName = "fonts/latin/Itim-Regular";
                break;
            case "ko":
                fontName = "fonts/ja/HiMelody-Regular";
                break;
            case "zhHans":
            case "zhHant":
                fontName = "fonts/ja/DroidSansFallback";
                break;
        }

        Font font = Resources.Load<Font>(fontName);

        _uiLabel.font = font;
    }

}
