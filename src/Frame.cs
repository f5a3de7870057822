namespace ElementalStorm
{
    /// <summary>
    /// One picture of an animation and the number of game loops it stays.
    /// </summary>
    public class Frame
    {
        // Member vars
        private Picture m_Picture;
        private int m_Duration;

        // Constructor
        public Frame(Picture picture, int duration)
        {
            m_Picture = picture;
            m_Duration = duration;
        }

        // Member access
        public Picture Picture
        {
            get { return m_Picture; }
        }
        public int Duration
        {
            get { return m_Duration; }
        }
    }
}
