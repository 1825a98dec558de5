/*
 * Drives the letter animation panel. It hands the current letter to the simulator and the GIF
 * controller, replays the animation, and turns share clicks into one of two actions: saving the
 * GIF file to the device gallery, or opening a native share sheet. Both share paths request a
 * screenshot only once per letter, tracked by _gifScreenshotTaken, which SetLetter clears.
 */
using Model;
using UnityEngine;

public class AnimePanel : MonoBehaviour
{
    [SerializeField]
    private MainController _mainController;

    [SerializeField]
    private SekkyouSimulator _sekkyoSimulator;
    [SerializeField]
    private GifController _gifController;

    private Letter _letter;
    /// <summary>
    /// True once the GIF controller has been asked for a screenshot of the current letter; it is
    /// reset on each new letter so the next share captures again.
    /// </summary>
    bool _gifScreenshotTaken;

    // Use this for initialization
    void Start()
    {
        _gifScreenshotTaken = false;
    }

    public void SetLetter(Letter letter)
    {
        _letter = letter;
        _gifController.SetLetter(letter);
        _gifScreenshotTaken = false;
    }

    public void SetSkins(int bg, int avatar)
    {
        _sekkyoSimulator.SetSkins(bg, avatar);
        _gifController.SetSkins(bg, avatar);
    }

    /// <summary>
    /// Play and both share handlers go through here, so the simulator receives the current letter
    /// before each start.
    /// </summary>
    private void startSimulator()
    {
        _sekkyoSimulator.SetLetter(_letter);
        _sekkyoSimulator.Play(true);
    }

    public void Play()
    {
        startSimulator();
    }

    public void Stop()
    {
        _sekkyoSimulator.Stop();
    }

    public void TwitterShareClicked()
    {
        if (!_gifScreenshotTaken)
        {
            _gifController.TakeScreenshot();
            _gifScreenshotTaken = true;
        }

        // Restart animation
        startSimulator();

        // ファイルが見つかることを確認

        var userModel = ModelManager.GetData<UserModel>();
        if (System.IO.File.Exists(Const.GifFilepath))
        {

            _mainController.ShowActivityBlocker();
            // The file name is built from the letter's IDs, e.g. LetterID 12 and LecturerUserID 34
            // give Sekkyou12_34.gif. The activity blocker stays up until the callback, where a
            // null or empty error string means success.
            NativeGallery.SaveImageToGallery(Const.GifFilepath, "SekkyouOjisan", string.Format("Sekkyou{0}_{1}.gif", _letter.LetterID, _letter.LecturerUserID), (string error) =>
                {
                    _mainController.HideActivityBlocker();
                    if (string.IsNullOrEmpty(error))
                    {
                        _mainController.ShowMessagePopup(userModel.GetText("ui_gif_save_success"));
                    }
                    else
                    {
                        _mainController.ShowMessagePopup(string.Format(userModel.GetText("ui_gif_save_fail1"), error));
                    }
                });
        }
        else
        {
            _mainController.ShowMessagePopup(string.Format(userModel.GetText("ui_gif_save_fail2")));
        }
    }

    public void CommonShareClicked()
    {
        if (!_gifScreenshotTaken)
        {
            _gifController.TakeScreenshot();
            _gifScreenshotTaken = true;
        }

        // Restart animation
        startSimulator();

        var userModel = ModelManager.GetData<UserModel>();

        NativeShare.Share(string.Format(userModel.GetText("ui_share_body"), _letter.OjisanName),
                Const.GifFilepath,
                null,
                userModel.GetText("ui_share_subject"),
                "image/gif",
                false,
                userModel.GetText("ui_share_chooser"),
                true);
    }
}
