using System;
using System.Drawing;

namespace ElementalStorm
{
    /// <summary>
    /// Shows the current picture of its animation centred on Position, scaled by ScaleX and ScaleY.
    /// Sprites with a higher ZOrder are drawn further behind.
    /// </summary>
    public class Sprite : ICloneable
    {
        // Member vars
        private Animation m_Animation;
        private Point m_Position;
        private float m_ScaleX = 1;
        private float m_ScaleY = 1;
        private int m_ZOrder;

        // Constructors
        public Sprite()
        {
        }
        // Copy constructor
        protected Sprite(Sprite sprite)
        {
            m_Animation = sprite.m_Animation;
            m_Position = sprite.m_Position;
            m_ScaleX = sprite.m_ScaleX;
            m_ScaleY = sprite.m_ScaleY;
            m_ZOrder = sprite.m_ZOrder;
        }

        // Clone
        public virtual Object Clone()
        {
            return new Sprite(this);
        }

        // Methods
        /// <summary>
        /// The animation added last is the one shown; Clear leaves none.
        /// </summary>
        public void Add(Animation animation)
        {
            m_Animation = animation;
        }
        public void Clear()
        {
            m_Animation = null;
        }

        // Member access
        public Animation Animation
        {
            get { return m_Animation; }
        }
        public Point Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public float ScaleX
        {
            get { return m_ScaleX; }
            set { m_ScaleX = value; }
        }
        public float ScaleY
        {
            get { return m_ScaleY; }
            set { m_ScaleY = value; }
        }
        public int ZOrder
        {
            get { return m_ZOrder; }
            set { m_ZOrder = value; }
        }

        // Used to render sprites; the animation moves on one loop each time it is drawn
        internal void Render(Microsoft.DirectX.Direct3D.Sprite batch)
        {
            Picture picture = m_Animation.CurrentPicture;
            SizeF size = new SizeF(picture.Width * m_ScaleX, picture.Height * m_ScaleY);
            PointF topLeft = new PointF(m_Position.X - size.Width / 2, m_Position.Y - size.Height / 2);
            batch.Draw2D(picture.Texture, Rectangle.Empty, size, topLeft, Color.White);
            m_Animation.Update();
        }

        // Used to update sprites
        public virtual void Update()
        {
        }
    }
}
