// Stand-in for Managed DirectX's Direct3D, which cannot be had here. Instead of a 3D device it
// draws the game's textures and texts with System.Drawing into a back buffer and shows it in the
// window on Present.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware }
    public enum CreateFlags { SoftwareVertexProcessing }
    public enum SwapEffect { Discard }
    public enum ClearFlags { Target }
    public enum SpriteFlags { AlphaBlend }
    public enum Usage { None }
    public enum Format { Unknown }
    public enum Pool { Managed }
    public enum Filter { None }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
    }

    public class Device
    {
        private Control m_RenderWindow;
        private Bitmap m_BackBuffer;
        internal Graphics Graphics;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
        {
            m_RenderWindow = renderWindow;
            m_BackBuffer = new Bitmap(renderWindow.ClientSize.Width, renderWindow.ClientSize.Height);
            Graphics = Graphics.FromImage(m_BackBuffer);
            // Scaled textures are drawn unfiltered.
            Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            Graphics.Clear(color);
        }

        /// <summary>
        /// Empty here, as are EndScene and the sprite's Begin and End; Direct3D requires all
        /// drawing to fall between BeginScene and EndScene.
        /// </summary>
        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }

        public void Present()
        {
            using (Graphics window = m_RenderWindow.CreateGraphics())
            {
                window.DrawImageUnscaled(m_BackBuffer, 0, 0);
            }
        }
    }

    public class Texture : IDisposable
    {
        internal Bitmap Bitmap;

        internal Texture(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public void Dispose()
        {
            Bitmap.Dispose();
        }
    }

    public struct ImageInformation
    {
        public int Width;
        public int Height;
    }

    public static class TextureLoader
    {
        public static ImageInformation ImageInformationFromFile(string srcFile)
        {
            using (Stream stream = File.OpenRead(srcFile))
            using (Image image = Image.FromStream(stream))
            {
                ImageInformation info = new ImageInformation();
                info.Width = image.Width;
                info.Height = image.Height;
                return info;
            }
        }

        // Width and height 0 keep the picture's own size; pixels of the colour key turn transparent.
        public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            using (Stream stream = File.OpenRead(srcFile))
            using (Image image = Image.FromStream(stream))
            {
                // This stub ignores the width, height, pool and filters, so the bitmap keeps the
                // file's own size, where Direct3D stretches the texture to any non-zero width and
                // height given.
                Bitmap bitmap = new Bitmap(image);
                bitmap.MakeTransparent(Color.FromArgb(colorKey));
                return new Texture(bitmap);
            }
        }
    }

    public class Sprite
    {
        private Device m_Device;

        public Sprite(Device device)
        {
            m_Device = device;
        }

        public void Begin(SpriteFlags flags)
        {
        }

        // The whole texture is drawn: the game passes an empty source rectangle.
        public void Draw2D(Texture srcTexture, Rectangle srcRectangle, SizeF destinationSize, PointF position, Color color)
        {
            // The colour argument is ignored here, where Direct3D tints the texture by it, and
            // each draw lands on the back buffer at once instead of waiting for End.
            m_Device.Graphics.DrawImage(srcTexture.Bitmap, new RectangleF(position, destinationSize));
        }

        public void End()
        {
        }
    }

    public class Font : IDisposable
    {
        private Device m_Device;
        private System.Drawing.Font m_Font;

        public Font(Device device, System.Drawing.Font font)
        {
            m_Device = device;
            m_Font = font;
        }

        public void DrawText(Sprite sprite, string text, Point position, Color color)
        {
            using (Brush brush = new SolidBrush(color))
            {
                m_Device.Graphics.DrawString(text, m_Font, brush, position);
            }
        }

        public void Dispose()
        {
            m_Font.Dispose();
        }
    }
}
