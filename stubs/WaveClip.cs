// Part of the stand-in for Managed DirectX's sound (see DirectSound.cs and AudioVideoPlayback.cs):
// the length of a PCM .wav file, taken from its header, and the time it has been "playing".
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Microsoft.DirectX
{
    internal class WaveClip
    {
        private TimeSpan m_Length;
        private Stopwatch m_Clock = new Stopwatch();

        public WaveClip(string fileName)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                // "RIFF", its size and "WAVE", then chunks: "fmt " holds the bytes a second, "data" the samples.
                reader.ReadBytes(12);
                int bytesPerSecond = 0;
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                while (id != "data")
                {
                    byte[] chunk = reader.ReadBytes(size + (size & 1));
                    if (id == "fmt ")
                    {
                        bytesPerSecond = BitConverter.ToInt32(chunk, 8);
                    }
                    id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    size = reader.ReadInt32();
                }
                m_Length = TimeSpan.FromSeconds((double)size / bytesPerSecond);
            }
        }

        // Plays from the start.
        public void Play()
        {
            m_Clock.Restart();
        }

        public void Stop()
        {
            m_Clock.Reset();
        }

        public bool Playing
        {
            get { return m_Clock.IsRunning && m_Clock.Elapsed < m_Length; }
        }
    }
}
