/*
 * Renders a 512×512 thumbnail of a letter. TakeScreenshot puts the SekkyouSimulator on its
 * thumbnail frame with the name hidden and enlarges the letter view. It renders the background
 * camera into the serialized RenderTexture, copies the pixels into a new texture, restores the
 * scale, and saves a PNG to Const.ScreenshotFilepath. SetLetter must be called first; without a
 * letter nothing is rendered and null is returned.
 */
using System.IO;
using Model;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenshotController : MonoBehaviour
{
    [SerializeField]
    private SekkyouSimulator _sekkyoSimulator;
    [SerializeField]
    private Camera _bgCamera;
    [SerializeField]
    private RenderTexture _renderTexture;
    [SerializeField]
    private GameObject _nameContainer;

    private Letter _letter;
    private Texture2D _dstTexture;

    private const int ScreenshotWidth = 512;
    private const int ScreenshotHeight = 512;

    private void Start()
    {
        _dstTexture = new Texture2D(ScreenshotWidth, ScreenshotHeight, TextureFormat.RGB24, false);
    }

    public void SetLetter(Letter letter)
    {
        _letter = letter;
    }

    public Texture2D TakeScreenshot()
    {
        if (_letter == null) {
            return null;
        }

        _dstTexture = new Texture2D(ScreenshotWidth, ScreenshotHeight, TextureFormat.RGB24, false);

        var colors = _dstTexture.GetPixels();
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = Color.white;
        }
        _dstTexture.SetPixels(colors);
        _dstTexture.Apply();

        _sekkyoSimulator.Reset();
        _nameContainer.SetActive(false);
        _sekkyoSimulator.SetLetter(_letter);
        _sekkyoSimulator.SetThumbnailFrame();

        var prevScale = _sekkyoSimulator.LetterView.transform.localScale;
        _sekkyoSimulator.LetterView.transform.localScale = new Vector3(1.95f, 2f, 1f);

        // ReadPixels copies from the active render target, so the render texture has to be active
        // before the camera renders and the pixels are read.
        RenderTexture.active = _renderTexture;
        _bgCamera.Render();

        _dstTexture.ReadPixels(new Rect(0, 0, ScreenshotWidth, ScreenshotHeight), 0, 0);
        _dstTexture.Apply();
        // The scale is restored only after the read, so the enlarged view appears in the capture
        // but not afterwards.
        _sekkyoSimulator.LetterView.transform.localScale = prevScale;

        byte[] bytes = _dstTexture.EncodeToPNG();
        File.WriteAllBytes(Const.ScreenshotFilepath, bytes);
        
        return _dstTexture;
    }
}
