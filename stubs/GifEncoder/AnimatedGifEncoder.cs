// Stand-in for the GifEncoder plug-in (AnimatedGifEncoder). A plain stand-in that does the real
// work with SixLabors.ImageSharp: every added frame with the delay set before it, one palette
// built from the seed pixels, written as a looping animated GIF by Finish.
using System;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing.Processors.Quantization;
using UnityEngine;
using Color32 = UnityEngine.Color32;
using Debug = UnityEngine.Debug;
using ImageSharpGifEncoder = SixLabors.ImageSharp.Formats.Gif.GifEncoder;

namespace GifEncoder
{
    public class AnimatedGifEncoder
    {
        readonly string path;
        Image<Rgba32> seed, image;
        SixLabors.ImageSharp.Color[] palette;
        int delayMs;

        public AnimatedGifEncoder(string path) { this.path = path; }

        /// <summary>Pixels (rows bottom-up, as Unity keeps them) that the palette is built from.</summary>
        public void UpdateImagePixels(Color32[] pixels, int width, int height)
        {
            seed?.Dispose();
            seed = ToImage(pixels, width, height);
        }

        /// <summary>Builds the palette (up to 256 colours) from the seed pixels.</summary>
        public void InitializePalette()
        {
            if (seed == null) return;
            using var quantizer = new WuQuantizer().CreatePixelSpecificQuantizer<Rgba32>(Configuration.Default);
            using var indexed = quantizer.BuildPaletteAndQuantizeFrame(seed.Frames.RootFrame, seed.Bounds());
            var colors = indexed.Palette.Span;
            palette = new SixLabors.ImageSharp.Color[colors.Length];
            for (int i = 0; i < colors.Length; i++) palette[i] = new SixLabors.ImageSharp.Color(colors[i]);
        }

        /// <summary>The delay of the frames added from now on, in milliseconds.</summary>
        public void SetDelay(int ms) => delayMs = ms;

        public void AddFrame(Texture2D texture)
        {
            var pixels = texture.GetPixels32();
            if (image == null) image = ToImage(pixels, texture.width, texture.height);
            else image.Frames.AddFrame(TopDown(pixels, texture.width, texture.height, image.Width, image.Height));
            image.Frames[image.Frames.Count - 1].Metadata.GetGifMetadata().FrameDelay = (int)Math.Round(delayMs / 10.0);
        }

        /// <summary>Writes the GIF file with all frames.</summary>
        public void Finish()
        {
            if (image == null)
            {
                Debug.LogWarning("GifEncoder: no frame added, nothing written to " + path);
                return;
            }
            image.Metadata.GetGifMetadata().RepeatCount = 0;
            var encoder = new ImageSharpGifEncoder { ColorTableMode = GifColorTableMode.Global };
            if (palette != null) encoder.Quantizer = new PaletteQuantizer(palette);
            image.SaveAsGif(path, encoder);
            Debug.Log($"GifEncoder: wrote {image.Frames.Count} frames to {path}");
            image.Dispose();
            image = null;
            seed?.Dispose();
            seed = null;
        }

        static Image<Rgba32> ToImage(Color32[] pixels, int width, int height)
            => Image.LoadPixelData(TopDown(pixels, width, height, width, height), width, height);

        /// <summary>Unity's bottom-up rows as top-down pixels of a width x height frame (cut or padded
        /// with transparent pixels when the sizes differ).</summary>
        static Rgba32[] TopDown(Color32[] pixels, int srcWidth, int srcHeight, int width, int height)
        {
            var result = new Rgba32[width * height];
            for (int y = 0; y < Math.Min(height, srcHeight); y++)
            {
                int src = (srcHeight - 1 - y) * srcWidth, dst = y * width;
                for (int x = 0; x < Math.Min(width, srcWidth); x++)
                {
                    var p = pixels[src + x];
                    result[dst + x] = new Rgba32(p.r, p.g, p.b, p.a);
                }
            }
            return result;
        }
    }
}
