// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.Core.Graphics and .Imaging. Nothing is drawn;
// textures and fonts are read from their files so a missing resource fails as on the device.
using System;
using System.Buffers.Binary;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
    public enum PixelFormat
    {
        Rgba,
        Rgba4444
    }

    public enum TextureFilterMode
    {
        Linear
    }

    public class GraphicsContext
    {
        // the device's screen
        public ImageRect GetViewport()
        {
            return new ImageRect(0, 0, 960, 544);
        }

        public void SetClearColor(Vector4 color)
        {
        }
    }

    public class Texture2D
    {
        public int Width { get; }
        public int Height { get; }

        public Texture2D(string filename, bool mipmap) : this(filename, mipmap, PixelFormat.Rgba)
        {
        }

        // width and height stand big-endian in the PNG's IHDR chunk, at bytes 16 and 20
        public Texture2D(string filename, bool mipmap, PixelFormat format)
        {
            byte[] png = File.ReadAllBytes(filename);
            Width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
            Height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
        }
    }
}

namespace Sce.PlayStation.Core.Imaging
{
    public enum FontStyle
    {
        Regular,
        Bold
    }

    public struct ImageRect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public ImageRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public class Font
    {
        public Font(string filename, int size, FontStyle style)
        {
            File.ReadAllBytes(filename);
        }
    }
}
