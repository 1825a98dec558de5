/*
 * Records a short animated GIF of the simulator scene to Const.GifFilepath in one synchronous
 * call. SetLetter and SetSkins only store their values until TakeScreenshot passes them to the
 * simulator. TakeScreenshot renders one frame first, only to seed the encoder's palette. It then
 * resets the simulator and steps it frame by frame; each frame is rendered by the camera, read
 * back from the render texture and appended. Start must have run first so that the readback
 * texture exists.
 */
using System.IO;
using Model;
using Spine;
using Spine.Unity;
using UnityEngine;
using GifEncoder;

public class GifController : MonoBehaviour
{
    [SerializeField] private SekkyouSimulator _sekkyoSimulator;
    [SerializeField] private Camera _bgCamera;
    [SerializeField] private RenderTexture _renderTexture;

    private Letter _letter;
    private Texture2D _dstTexture;
    private int _avatar;
    private int _bg;
    
    const int NameMargin = 64;
    const int Margin = 32;
    const int ScreenshotWidth = 512;
    const int ScreenshotHeight = 512;
    // Use this for initialization
    void Start()
    {
        _dstTexture = new Texture2D (ScreenshotWidth, ScreenshotHeight, TextureFormat.RGB24, false);
    }

    public void SetLetter(Letter letter)
    {
        _letter = letter;
    }

    public void SetSkins(int bg, int avatar)
    {
        _bg = bg;
        _avatar = avatar;
    }
    public void TakeScreenshot()
    {
        if(File.Exists(Const.GifFilepath))
            File.Delete(Const.GifFilepath);
        
        var encoder = new AnimatedGifEncoder(Const.GifFilepath);
        _sekkyoSimulator.SetLetter(_letter);
        _sekkyoSimulator.SetSkins(_bg, _avatar);
        _sekkyoSimulator.Play(false);
        _sekkyoSimulator.NextFrame();
        _bgCamera.Render ();
        // ReadPixels copies from the active render texture, so it has to be set before the read.
        RenderTexture.active = _renderTexture;
        _dstTexture.ReadPixels (new Rect (0, 0, ScreenshotWidth, ScreenshotHeight), 0, 0);
        encoder.UpdateImagePixels(_dstTexture.GetPixels32(), _dstTexture.width, _dstTexture.height);
        encoder.InitializePalette();

        _sekkyoSimulator.Reset();
        while (_sekkyoSimulator.IsPlaying())
        {
            // NextFrame advances the animation and returns the delay to use, so each captured
            // frame shows the state after its step.
            addFrame(encoder, _sekkyoSimulator.NextFrame());   
        }
        
        encoder.Finish();
    }

    void addFrame(AnimatedGifEncoder gifEncoder, int delay)
    {
        gifEncoder.SetDelay(delay);
        _bgCamera.Render ();
        RenderTexture.active = _renderTexture;
        _dstTexture.ReadPixels (new Rect (0, 0, ScreenshotWidth, ScreenshotHeight), 0, 0);
        gifEncoder.AddFrame(_dstTexture);
    }
}
