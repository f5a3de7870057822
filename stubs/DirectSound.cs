// Stand-in for Managed DirectX's DirectSound, which cannot be had here. No sound is played: a
// buffer reads its .wav file and, once played, reports playing for the clip's length.
using System;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Priority }
    public enum BufferPlayFlags { Default }

    public class Device
    {
        public void SetCooperativeLevel(Control owner, CooperativeLevel level)
        {
        }
    }

    public class BufferDescription
    {
        public bool StaticBuffer;
    }

    public struct BufferStatus
    {
        public bool Playing;
    }

    public class SecondaryBuffer : IDisposable
    {
        private WaveClip m_Clip;

        public SecondaryBuffer(string fileName, BufferDescription desc, Device parent)
        {
            m_Clip = new WaveClip(fileName);
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            m_Clip.Play();
        }

        public void Stop()
        {
            m_Clip.Stop();
        }

        public BufferStatus Status
        {
            get
            {
                BufferStatus status = new BufferStatus();
                status.Playing = m_Clip.Playing;
                return status;
            }
        }

        public void Dispose()
        {
            m_Clip = null;
        }
    }
}
