using System;
using Microsoft.DirectX.AudioVideoPlayback;

namespace ElementalStorm
{
    /// <summary>
    /// A music file under Game.MusicPath played through AudioVideoPlayback.
    /// </summary>
    public class Music : IDisposable
    {
        // Member vars
        private Audio m_Audio;
        private bool m_Disposed;

        // Constructors
        public Music(string fileName)
        {
            m_Audio = new Audio(Game.MusicPath + fileName);
        }

        // Methods
        public void Dispose()
        {
            m_Audio.Dispose();
            m_Audio = null;
            m_Disposed = true;
        }

        // Properties
        public bool Disposed
        {
            get { return m_Disposed; }
        }

        // Member access
        public void Play()
        {
            // Stop goes back to the start, so the music always plays from the beginning.
            m_Audio.Stop();
            m_Audio.Play();
        }
        public void Stop()
        {
            m_Audio.Stop();
        }
        public bool IsPlaying
        {
            get { return m_Audio.Playing; }
        }
    }
}
