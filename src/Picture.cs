/*
 * Loads an image file from Game.PicturesPath into a Direct3D texture on Game.Device, so Start must
 * have run first. Pixels of colorKey become transparent.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ElementalStorm
{
    public class Picture : IDisposable
    {
        // Member vars
        Texture m_Texture;
        int m_Width;
        int m_Height;
        bool m_Disposed;

        public Picture(string fileName, Color colorKey)
        {
            ImageInformation info = TextureLoader.ImageInformationFromFile(Game.PicturesPath + fileName);
            // The size is taken from the file because width and height 0 let the loader choose the
            // texture size, which can differ from the image's.
            m_Width = info.Width;  // width.
            m_Height = info.Height;  // height.

            m_Texture = TextureLoader.FromFile(Game.Device, Game.PicturesPath + fileName, 0, 0, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.None, colorKey.ToArgb());
        }

        // Methods
        public virtual void Dispose()
        {
            // After this, Texture returns null.
            m_Texture.Dispose();
            m_Texture = null;
            m_Disposed = true;
        }

        // Properties
        public bool Disposed
        {
            get { return m_Disposed; }
        }
        public Texture Texture
        {
            get { return m_Texture; }
        }

        public int Width
        {
            get { return m_Width; }
        }
        public int Height
        {
            get { return m_Height; }
        }
    }
}
