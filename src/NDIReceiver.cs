/*
 * Receives audio from one named NDI source on a background thread and forwards chosen channels
 * either to an ASIO device or as UDP packets to a host on port 58710, depending on the constructor
 * used. Start opens an audio-only NDI receiver and launches the thread. The thread frees every
 * captured frame, raises OnChannelsChanged when the source's channel count changes, and for audio
 * frames copies the channels in DeembedChannels and raises OnAudio with per-channel RMS levels;
 * both events run on that thread. Stop ends the thread before releasing the receiver and outputs,
 * and a later Start rebuilds them.
 */
using NAudio.Wave;
using NewTek;
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace NDIAudioDeembedder
{
    public class NDIReceiver
    {
        private string m_ndiInputName;
        private string m_audioDriver;
        private int m_firstChannelIdx;
        private AsioOut m_asio;
        private IntPtr m_recvInstancePtr;
        private Thread m_receiveThread;
        private bool m_exitThread = false;
        /// <summary>
        /// Four fixed bytes that open every UDP packet built in SendAudioPacketToReaper.
        /// </summary>
        private byte[] m_udpPreamble = new byte[] { 0x4D, 0x52, 0x53, 0x52 };
        private WaveFormat m_waveFormat;
        private BufferedWaveProvider m_bufferedWaveProvider;
        private UdpClient m_udpClient;
        /// <summary>
        /// Milliseconds of audio that must be queued before ASIO playback starts; the buffer itself
        /// is sized to this plus one second.
        /// </summary>
        private int m_playbackBufferSizeMs=0;
        private string m_reaperStreamName;
        private string m_reaperHost;
        /// <summary>
        /// Last channel count seen from the source; it starts at 0, so the first non-empty audio
        /// frame always raises OnChannelsChanged.
        /// </summary>
        private int m_channelCount = 0;
        /// <summary>
        /// Fixed 32-byte name field copied into each packet at offsets 8 to 39; shorter names stay
        /// zero-padded, longer ones are cut to 32 bytes.
        /// </summary>
        private byte[] m_udpChannelName;

        /// <summary>
        /// Zero-based source channel indexes to forward; null or empty means audio frames are freed
        /// without output. Their order does not matter, since output follows ascending source
        /// index.
        /// </summary>
        public int[] DeembedChannels { get; set; }

        /// <summary>
        /// ASIO mode: m_udpClient stays null, which is what the receive loop checks to choose the
        /// ASIO path; firstChannelIdx becomes the device's channel offset.
        /// </summary>
        public NDIReceiver(string ndiInputName, string audioDriver, int firstChannelIdx, int playbackBufferSizeMS)
        {
            m_ndiInputName = ndiInputName;
            m_audioDriver = audioDriver;
            m_firstChannelIdx = firstChannelIdx;
            this.m_playbackBufferSizeMs = playbackBufferSizeMS;
        }

        /// <summary>
        /// UDP mode: the socket is created at once, so an unresolvable host fails in the
        /// constructor rather than in Start.
        /// </summary>
        public NDIReceiver(string ndiInputName, string reaperHost, string reaperStreamName)
        {
            m_ndiInputName = ndiInputName;
            m_reaperStreamName = reaperStreamName;
            m_udpChannelName = new byte[32];
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(m_reaperStreamName), 0, m_udpChannelName, 0, Math.Min(m_reaperStreamName.Length, m_udpChannelName.Length));

            m_reaperHost = reaperHost;
            m_udpClient = new UdpClient(reaperHost, 58710);
        }

        public void Start()
        {
            // Stop closes the UDP client and sets the exit flag, so a new start undoes both.
            if (m_reaperHost != null && m_udpClient == null)
            {
                m_udpClient = new UdpClient(m_reaperHost, 58710);
            }
            m_exitThread = false;

            NDIlib.source_t source = new NDIlib.source_t()
            {
                p_ndi_name = NDI.UTF.StringToUtf8(m_ndiInputName)
            };

            NDIlib.recv_create_v3_t recvSettings = new NDIlib.recv_create_v3_t()
            {
                source_to_connect_to = source,
                color_format = NDIlib.recv_color_format_e.recv_color_format_BGRX_BGRA,
                bandwidth = NDIlib.recv_bandwidth_e.recv_bandwidth_audio_only,
                allow_video_fields = false,
                p_ndi_recv_name = NDI.UTF.StringToUtf8("NDI Audio Deembedder")
            };

            // The unmanaged name strings must stay allocated until recv_create_v3 returns; they
            // are freed right after it.
            m_recvInstancePtr = NDIlib.recv_create_v3(ref recvSettings);

            Marshal.FreeHGlobal(source.p_ndi_name);
            Marshal.FreeHGlobal(recvSettings.p_ndi_recv_name);

            // If no receiver was created, no thread starts and no frames arrive until Start is
            // called again.
            if (m_recvInstancePtr != IntPtr.Zero)
            {
                m_receiveThread = new Thread(this.ReceiveThreadProc) { IsBackground = true, Name = "NdiReceiveThread" };
                m_receiveThread.SetApartmentState(ApartmentState.STA);
                m_receiveThread.Start();
            }
        }

        private void ReceiveThreadProc() {
            while (!m_exitThread && m_recvInstancePtr != IntPtr.Zero) {
                var videoFrame = new NDIlib.video_frame_v2_t();
                var audioFrame = new NDIlib.audio_frame_v2_t();
                var metadataFrame = new NDIlib.metadata_frame_t();

                // Each call waits at most 1000 ms, so the loop rechecks m_exitThread at least once
                // a second even with no incoming data; this bound lets Stop's Join finish.
                switch (NDIlib.recv_capture_v2(m_recvInstancePtr, ref videoFrame, ref audioFrame, 
                    ref metadataFrame, 1000U))
                {
                    // Each frame type is returned through its own free call, even for data this
                    // class does not use.
                    case NDIlib.frame_type_e.frame_type_video:
                        {
                            NDIlib.recv_free_video_v2(m_recvInstancePtr, ref videoFrame);
                            break;
                        }
                    case NDIlib.frame_type_e.frame_type_metadata:
                        {
                            NDIlib.recv_free_metadata(m_recvInstancePtr, ref metadataFrame);
                            break;
                        }
                    case NDIlib.frame_type_e.frame_type_audio:
                        {
                            
                            // Empty frames are released and skipped, so they never change the
                            // channel count or reach the outputs.
                            if (audioFrame.p_data == IntPtr.Zero || audioFrame.no_samples == 0)
                            {
                                NDIlib.recv_free_audio_v2(m_recvInstancePtr, ref audioFrame);
                                break;
                            }

                            if (m_channelCount != audioFrame.no_channels)
                            {
                                // The event fires before the field is updated, and handlers run on
                                // the receive thread rather than the UI thread.
                                this.OnChannelsChanged?.Invoke(audioFrame.no_channels);
                                m_channelCount = audioFrame.no_channels;
                            }

                            // Read once, so that a change from the UI thread applies from the
                            // next frame.
                            int[] deembedChannels = this.DeembedChannels;
                            if(deembedChannels==null || deembedChannels.Length == 0)
                            {
                                NDIlib.recv_free_audio_v2(m_recvInstancePtr, ref audioFrame);
                                break;
                            }

                            int deembedChannelCount = deembedChannels.Length;

                            // A null UDP client selects the ASIO path; Stop also nulls it, but
                            // Start recreates it in UDP mode.
                            if (this.m_udpClient == null)
                            {
                                //initialize ASIO driver etc
                                bool reinitRequired = false;
                                // The output format follows the selected channel count and the
                                // source sample rate; a change in either, such as adding a channel
                                // or the source switching from 48000 to 44100 Hz, rebuilds format,
                                // buffer and ASIO device together and drops anything still queued.
                                if (m_waveFormat == null || m_waveFormat.Channels != deembedChannelCount || m_waveFormat.SampleRate != audioFrame.sample_rate)
                                {
                                    m_waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(audioFrame.sample_rate, deembedChannelCount); //32 bit channels
                                    reinitRequired = true;
                                }

                                if (m_bufferedWaveProvider == null || reinitRequired)
                                {
                                    m_bufferedWaveProvider = new BufferedWaveProvider(m_waveFormat);
                                    m_bufferedWaveProvider.DiscardOnBufferOverflow = false;
                                    // With a 200 ms playback buffer the provider holds at least
                                    // 1200 ms. Because DiscardOnBufferOverflow is false, NAudio
                                    // throws on AddSamples when the buffer is full instead of
                                    // dropping data.
                                    if(m_bufferedWaveProvider.BufferDuration.TotalMilliseconds < m_playbackBufferSizeMs + 1000)
                                    {
                                        m_bufferedWaveProvider.BufferDuration = TimeSpan.FromMilliseconds(m_playbackBufferSizeMs + 1000);
                                    }
                                }

                                if (m_asio == null || reinitRequired)
                                {
                                    if (m_asio != null)
                                    {
                                        m_asio.Stop();
                                        m_asio.Dispose();
                                        m_asio = null;
                                    }
                                    m_asio = new AsioOut(m_audioDriver);
                                    // Output channel 0 goes to device channel firstChannelIdx, the
                                    // next selected channel to the one after it, and so on.
                                    m_asio.ChannelOffset = m_firstChannelIdx; 

                                    m_asio.Init(m_bufferedWaveProvider);

                                    Int32 playbackLatency = m_asio.PlaybackLatency; // minimum # of samples in the queue before playback begins.
                                }

                                if (this.m_asio != null)
                                {
                                    double ms = (DateTime.Now - lastLog).TotalMilliseconds;

                                    AddSamplesToBufferedWaveProvider(audioFrame, m_bufferedWaveProvider, deembedChannels);

                                    if (this.m_asio != null && m_asio.PlaybackState == PlaybackState.Stopped)
                                    {
                                        // Playback starts only once more than
                                        // m_playbackBufferSizeMs of audio is queued, building the
                                        // configured latency before the device pulls data; after
                                        // Play this check is skipped while the device runs.
                                        if (m_bufferedWaveProvider.BufferedDuration.TotalMilliseconds > this.m_playbackBufferSizeMs)
                                        {
                                            m_asio.Play();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SendAudioPacketToReaper(audioFrame, deembedChannels);
                            }

                            // Freed only after either output path has copied the samples, since
                            // both read straight from p_data.
                            NDIlib.recv_free_audio_v2(m_recvInstancePtr, ref audioFrame);
                            break;
                        }
                    case NDIlib.frame_type_e.frame_type_status_change:
                        {
                            break;
                        }
                    case NDIlib.frame_type_e.frame_type_none:
                        {
                            break;
                        }
                }
            }
        }

        public delegate void ChannelsChangedHandler(int numChannels);
        public event ChannelsChangedHandler OnChannelsChanged;

        public delegate void OnAudioHandler(float[] channelLevels);
        public event OnAudioHandler OnAudio;

        /// <summary>
        /// Reads the frame as planar float blocks of no_samples each and writes an interleaved
        /// 32-bit float buffer: for every sample, the selected channels in ascending source order.
        /// With 4 source channels and DeembedChannels {3, 1}, each sample yields ch1 then ch3, 8
        /// bytes. Squared values are summed per output channel and turned into RMS after the copy.
        /// </summary>
        private unsafe void AddSamplesToBufferedWaveProvider(NDIlib.audio_frame_v2_t audioFrame, BufferedWaveProvider waveProvider, int[] deembedChannels)
        {
            int lengthInSamples = audioFrame.no_samples;

            int totalChannels = audioFrame.no_channels;
            int channelsToDeembed = deembedChannels.Length;
            float* srcPtr = (float*)audioFrame.p_data;

            byte[] destByteArray = new byte[lengthInSamples * channelsToDeembed * 4];
            // The array is pinned so it can be written through a float pointer; the handle is
            // released in finally even if the copy fails.
            GCHandle destHandle = GCHandle.Alloc(destByteArray, GCHandleType.Pinned);
            float[] levels = new float[channelsToDeembed];
            try
            {
                float* destPtr = (float*)Marshal.UnsafeAddrOfPinnedArrayElement(destByteArray, 0);
                bool[] channelSelected = new bool[totalChannels];
                for (int ch = 0; ch < channelSelected.Length; ch++)
                {
                    channelSelected[ch] = (Array.IndexOf(deembedChannels, ch) >= 0);
                }

                for (int s = 0; s < lengthInSamples; s++)
                {
                    int c = 0;
                    for (int ch = 0; ch < totalChannels; ch++)
                    {
                        if (channelSelected[ch])
                        {
                            float v = srcPtr[ch * lengthInSamples + s];
                            levels[c++] += v*v;
                            *destPtr = v;
                            destPtr++;
                        }
                    }
                }

              }
            catch(Exception)
            {
                Console.WriteLine("Error copying data");
            }
            finally
            {
                destHandle.Free();
            }
            for (int i = 0; i < levels.Length; i++)
            {
                // For 4 samples of ±0.5 the sum is 1.0; divided by 4 gives 0.25, whose root is
                // 0.5.
                levels[i] = (float)Math.Sqrt(levels[i] / lengthInSamples);
            }
            if (OnAudio != null)
                OnAudio(levels);

            // Samples enter the playback buffer only after OnAudio has fired.
            waveProvider.AddSamples(destByteArray, 0, destByteArray.Length);
        }

        private DateTime lastLog = DateTime.MinValue;

        /// <summary>
        /// Sends the frame's selected channels as one or more UDP packets of at most 10240 data
        /// bytes. Header: 4-byte preamble, 4-byte total length, 32-byte name, channel count at byte
        /// 40, 4-byte sample rate at 41, 2-byte data length at 45, samples from 47; integers use
        /// BitConverter's machine byte order.
        /// </summary>
        private unsafe void SendAudioPacketToReaper(NDIlib.audio_frame_v2_t audioFrame, int[] deembedChannels)
        {
            int deembedChannelCount = deembedChannels.Length;

            int lengthInSamples = audioFrame.no_samples;

            // With 2 channels, 10240 / 8 = 1280 samples per packet; a 1602-sample frame becomes
            // packets of 1280 and 322 samples, the first 47 + 10240 = 10287 bytes long.
            int maxSamplesPerPacket = 10240 / (deembedChannelCount * 4);

            bool[] channelSelected = new bool[audioFrame.no_channels];
            for (int ch = 0; ch < channelSelected.Length; ch++)
            {
                channelSelected[ch] = (Array.IndexOf(deembedChannels, ch) >= 0);
            }

            float[] levels = new float[deembedChannelCount];

            for (int sampleStartIndex = 0; sampleStartIndex < lengthInSamples; sampleStartIndex += maxSamplesPerPacket)
            {
                int lastSample = Math.Min(sampleStartIndex + maxSamplesPerPacket, lengthInSamples);
                int nSamples = lastSample - sampleStartIndex;
                if(nSamples <= 0)
                {
                    continue;
                }
                int dataLength = nSamples * deembedChannelCount * 4;
                int udpPacketLength = 47 + dataLength;
                byte[] destByteArray = new byte[udpPacketLength];

                Array.Copy(m_udpPreamble, 0, destByteArray, 0, 4);
                Array.Copy(BitConverter.GetBytes(udpPacketLength), 0, destByteArray, 4, 4);
                Array.Copy(m_udpChannelName, 0, destByteArray, 8, m_udpChannelName.Length);

                destByteArray[40] = (byte)deembedChannelCount; // NumChannels
                Array.Copy(BitConverter.GetBytes(audioFrame.sample_rate), 0, destByteArray, 41, 4);
                Array.Copy(BitConverter.GetBytes((short)dataLength), 0, destByteArray, 45, 2);

                float* srcPtr = (float*)audioFrame.p_data;

                int outputChannel = -1;
                for (int ch = 0; ch < audioFrame.no_channels; ch++)
                {
                    if(channelSelected[ch])
                    {
                        outputChannel++;
                        //starting index for channel
                        int channelStart = ch * audioFrame.no_samples + sampleStartIndex;
                        for (int s = 0; s < nSamples; s++)
                        {
                            float v = srcPtr[channelStart + s];
                            levels[outputChannel] += v * v;
                            // Packet data is planar, not interleaved: all nSamples of output
                            // channel 0, then channel 1, so sample s of output channel k sits at
                            // byte 47 + (s + k·nSamples)·4.
                            Array.Copy(BitConverter.GetBytes(v), 0, destByteArray, 47 + ((s+outputChannel*nSamples)*4), 4);
                        }
                    }
                }
                m_udpClient.Send(destByteArray, udpPacketLength);
            }
            for (int i = 0; i < levels.Length; i++)
            {
                // Levels cover the whole frame rather than each packet, so OnAudio fires once per
                // frame.
                levels[i] = (float)Math.Sqrt(levels[i] / lengthInSamples);
            }
            if (OnAudio != null)
                OnAudio(levels);
        }

        public void Stop()
        {
            m_exitThread = true;
            // The thread ends within the capture timeout; only then are the receiver and the
            // outputs that it uses released.
            m_receiveThread?.Join();

            // Destroyed only after Join, so the loop never captures from a released receiver.
            NewTek.NDIlib.recv_destroy(m_recvInstancePtr);
            m_recvInstancePtr = IntPtr.Zero;

            if(m_udpClient != null)
            {
                m_udpClient.Close();
                m_udpClient = null;
            }

            if (m_asio != null)
            {
                m_asio.Stop();
                m_asio.Dispose();
                // Clearing the format and buffer makes the first audio frame after a restart
                // rebuild the whole ASIO chain.
                m_bufferedWaveProvider = null;
                m_waveFormat = null;

                m_asio = null;
            }
        }
    }
}
