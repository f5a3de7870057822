// Stand-in for Managed DirectX's AudioVideoPlayback, which cannot be had here. No sound is
// played: an audio clip reads its .wav file and, once played, reports playing for its length.
using System;

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio : IDisposable
    {
        private WaveClip m_Clip;

        public Audio(string fileName)
        {
            m_Clip = new WaveClip(fileName);
        }

        public void Play()
        {
            m_Clip.Play();
        }

        // Stops and goes back to the start.
        public void Stop()
        {
            m_Clip.Stop();
        }

        public bool Playing
        {
            get { return m_Clip.Playing; }
        }

        public void Dispose()
        {
            m_Clip = null;
        }
    }
}
