// Stand-in for an ASIO device, built only off Windows, where no ASIO driver can exist. It has only
// the members of NAudio's AsioOut that this program calls. Its one driver plays in real time into
// a 32-bit float WAV file named by ASIO_STANDIN_FILE ("asio-standin.wav" when unset), with
// ChannelOffset + the provider's channels, the first ChannelOffset channels silent.
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class AsioOut : IDisposable
    {
        public const string StandInDriverName = "ASIO Stand-in (WAV file)";

        private ISampleProvider m_source;
        private WaveFileWriter m_writer;
        private Thread m_playThread;

        public AsioOut(string driverName)
        {
            if (driverName != StandInDriverName)
            {
                throw new ArgumentException("Driver Name " + driverName + " doesn't exist");
            }
        }

        public static string[] GetDriverNames()
        {
            return new string[] { StandInDriverName };
        }

        public int ChannelOffset { get; set; }

        public int PlaybackLatency { get; } = 512;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        public void Init(IWaveProvider waveProvider)
        {
            m_source = waveProvider.ToSampleProvider();
            WaveFormat format = WaveFormat.CreateIeeeFloatWaveFormat(m_source.WaveFormat.SampleRate, ChannelOffset + m_source.WaveFormat.Channels);
            m_writer = new WaveFileWriter(Environment.GetEnvironmentVariable("ASIO_STANDIN_FILE") ?? "asio-standin.wav", format);
        }

        public void Play()
        {
            PlaybackState = PlaybackState.Playing;
            m_playThread = new Thread(PlayThreadProc) { IsBackground = true, Name = "AsioStandInThread" };
            m_playThread.Start();
        }

        /// <summary>
        /// Pulls a block of PlaybackLatency samples whenever one is due by the provider's rate.
        /// </summary>
        private void PlayThreadProc()
        {
            int channels = m_source.WaveFormat.Channels;
            float[] block = new float[PlaybackLatency * channels];
            float[] outputs = new float[PlaybackLatency * (ChannelOffset + channels)];
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (long played = 0; PlaybackState == PlaybackState.Playing; played += PlaybackLatency)
            {
                long due = played * 1000 / m_source.WaveFormat.SampleRate - clock.ElapsedMilliseconds;
                if (due > 0)
                {
                    Thread.Sleep((int)due);
                }
                int read = m_source.Read(block, 0, block.Length);
                Array.Clear(block, read, block.Length - read);
                for (int i = 0; i < block.Length; i++)
                {
                    outputs[(i / channels) * (ChannelOffset + channels) + ChannelOffset + i % channels] = block[i];
                }
                m_writer.WriteSamples(outputs, 0, outputs.Length);
            }
        }

        public void Stop()
        {
            PlaybackState = PlaybackState.Stopped;
            m_playThread?.Join();
            m_playThread = null;
        }

        public void Dispose()
        {
            Stop();
            m_writer?.Dispose();
            m_writer = null;
        }
    }
}
