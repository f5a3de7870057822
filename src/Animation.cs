using System;
using System.Collections.Generic;

namespace ElementalStorm
{
    /// <summary>
    /// Frames shown one after another while the animation plays, each for its duration in game
    /// loops. At the end a looping animation starts again; another stays on its last frame.
    /// </summary>
    public class Animation : ICloneable
    {
        // Member vars
        private List<Frame> m_Frames = new List<Frame>();
        private int m_CurrentFrame;
        private int m_FrameLoops;
        private bool m_Playing;
        private bool m_Loop;

        // Clone
        public Object Clone()
        {
            // The copy keeps its own place in the frames and shares the pictures.
            return MemberwiseClone();
        }

        // Methods
        public void Add(Frame frame)
        {
            m_Frames.Add(frame);
        }
        public void Play()
        {
            m_Playing = true;
        }

        /// <summary>
        /// Moves on one game loop; the sprite showing it calls this each frame it is drawn.
        /// </summary>
        internal void Update()
        {
            if (m_Playing && ++m_FrameLoops >= m_Frames[m_CurrentFrame].Duration)
            {
                m_FrameLoops = 0;
                if (m_CurrentFrame + 1 < m_Frames.Count)
                {
                    m_CurrentFrame++;
                }
                else if (m_Loop)
                {
                    m_CurrentFrame = 0;
                }
            }
        }

        // Member access
        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }
        public Picture CurrentPicture
        {
            get { return m_Frames[m_CurrentFrame].Picture; }
        }
        public Picture FirstPicture
        {
            get { return m_Frames[0].Picture; }
        }
    }
}
