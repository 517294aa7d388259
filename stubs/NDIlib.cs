// Stand-in for the NDI library, which no registry serves and which needs an NDI network. It has
// only the members that this program calls. Each .wav file in the folder named by NDI_STANDIN_DIR
// (the current directory when unset) is one source, named by its file name without ".wav"; a
// receiver plays that file over and over as audio frames, at the pace of its own sample rate.
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NewTek
{
    /// <summary>
    /// Finder and receiver handles here are counter values used as keys in s_instances, not native
    /// objects. A finder is the list of unmanaged blocks it last handed out, freed on the next
    /// query or on destroy. A receiver is a WAV reader plus a clock and a count of samples
    /// delivered, which together pace each capture.
    /// </summary>
    public static class NDI
    {
        public static class UTF
        {
            /// <summary>
            /// Returns an unmanaged zero-terminated UTF-8 copy, freed with Marshal.FreeHGlobal.
            /// </summary>
            public static IntPtr StringToUtf8(string managedString)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(managedString);
                IntPtr result = Marshal.AllocHGlobal(bytes.Length + 1);
                Marshal.Copy(bytes, 0, result, bytes.Length);
                Marshal.WriteByte(result, bytes.Length, 0);
                return result;
            }

            public static string Utf8ToString(IntPtr nativeUtf8)
            {
                int length = 0;
                while (Marshal.ReadByte(nativeUtf8, length) != 0)
                {
                    length++;
                }
                byte[] bytes = new byte[length];
                Marshal.Copy(nativeUtf8, bytes, 0, length);
                return Encoding.UTF8.GetString(bytes);
            }
        }
    }

    public static class NDIlib
    {
        public enum recv_color_format_e { recv_color_format_BGRX_BGRA }
        public enum recv_bandwidth_e { recv_bandwidth_audio_only }
        public enum frame_type_e { frame_type_none, frame_type_video, frame_type_audio, frame_type_metadata, frame_type_status_change }

        [StructLayout(LayoutKind.Sequential)]
        public struct source_t
        {
            public IntPtr p_ndi_name;
        }

        public struct recv_create_v3_t
        {
            public source_t source_to_connect_to;
            public recv_color_format_e color_format;
            public recv_bandwidth_e bandwidth;
            public bool allow_video_fields;
            public IntPtr p_ndi_recv_name;
        }

        public struct video_frame_v2_t { }
        public struct metadata_frame_t { }

        /// <summary>
        /// p_data holds planar 32-bit floats: channel ch's block starts at ch * no_samples.
        /// </summary>
        public struct audio_frame_v2_t
        {
            public int sample_rate;
            public int no_channels;
            public int no_samples;
            public IntPtr p_data;
            public int channel_stride_in_bytes;
        }

        private class Receiver
        {
            public WaveFileReader Reader;
            public ISampleProvider Samples;
            public System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
            public long Delivered;
        }

        private static readonly Dictionary<IntPtr, object> s_instances = new Dictionary<IntPtr, object>();
        private static int s_lastInstance;

        private static IntPtr Add(object instance)
        {
            lock (s_instances)
            {
                IntPtr p = new IntPtr(++s_lastInstance);
                s_instances.Add(p, instance);
                return p;
            }
        }

        private static T Get<T>(IntPtr p_instance) where T : class
        {
            lock (s_instances)
            {
                object instance;
                s_instances.TryGetValue(p_instance, out instance);
                return instance as T;
            }
        }

        private static string[] SourceFiles()
        {
            string[] files = Directory.GetFiles(Environment.GetEnvironmentVariable("NDI_STANDIN_DIR") ?? ".", "*.wav");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// A finder looks at the folder again at each find_get_current_sources.
        /// </summary>
        public static IntPtr find_create_v2()
        {
            return Add(new List<IntPtr>());
        }

        /// <summary>
        /// The returned array of source_t stays valid until the next call on this finder or
        /// find_destroy.
        /// </summary>
        public static IntPtr find_get_current_sources(IntPtr p_instance, ref uint p_no_sources)
        {
            List<IntPtr> memory = Get<List<IntPtr>>(p_instance);
            memory.ForEach(Marshal.FreeHGlobal);
            memory.Clear();
            string[] files = SourceFiles();
            int size = Marshal.SizeOf(typeof(source_t));
            IntPtr sources = Marshal.AllocHGlobal(size * Math.Max(1, files.Length));
            memory.Add(sources);
            for (int i = 0; i < files.Length; i++)
            {
                source_t source = new source_t() { p_ndi_name = NDI.UTF.StringToUtf8(Path.GetFileNameWithoutExtension(files[i])) };
                memory.Add(source.p_ndi_name);
                Marshal.StructureToPtr(source, sources + i * size, false);
            }
            p_no_sources = (uint)files.Length;
            return sources;
        }

        public static void find_destroy(IntPtr p_instance)
        {
            List<IntPtr> memory = Get<List<IntPtr>>(p_instance);
            lock (s_instances)
            {
                s_instances.Remove(p_instance);
            }
            memory?.ForEach(Marshal.FreeHGlobal);
        }

        /// <summary>
        /// Gives IntPtr.Zero when no source has that name.
        /// </summary>
        public static IntPtr recv_create_v3(ref recv_create_v3_t p_create_settings)
        {
            string name = NDI.UTF.Utf8ToString(p_create_settings.source_to_connect_to.p_ndi_name);
            string file = Array.Find(SourceFiles(), f => Path.GetFileNameWithoutExtension(f) == name);
            if (file == null)
            {
                return IntPtr.Zero;
            }
            WaveFileReader reader = new WaveFileReader(file);
            return Add(new Receiver() { Reader = reader, Samples = reader.ToSampleProvider() });
        }

        /// <summary>
        /// Gives 20 ms of audio when it is due by the source's clock, or frame_type_none when the
        /// timeout passes first.
        /// </summary>
        public static frame_type_e recv_capture_v2(IntPtr p_instance, ref video_frame_v2_t p_video_data, ref audio_frame_v2_t p_audio_data, ref metadata_frame_t p_metadata, uint timeout_in_ms)
        {
            // Unlike the real library, which can also return video, metadata and status-change
            // frames, this stub only ever returns frame_type_audio or frame_type_none.
            Receiver r = Get<Receiver>(p_instance);
            if (r == null)
            {
                return frame_type_e.frame_type_none;
            }
            WaveFormat format = r.Samples.WaveFormat;
            long due = r.Delivered * 1000 / format.SampleRate - r.Clock.ElapsedMilliseconds;
            if (due > timeout_in_ms)
            {
                Thread.Sleep((int)timeout_in_ms);
                return frame_type_e.frame_type_none;
            }
            if (due > 0)
            {
                Thread.Sleep((int)due);
            }

            // Frames are a fixed 20 ms here, for example 48000 / 50 = 960 samples at 48000 Hz,
            // whereas with the real library the sender sets the frame size.
            int samples = format.SampleRate / 50;
            int channels = format.Channels;
            float[] interleaved = new float[samples * channels];
            for (int read = 0; read < interleaved.Length;)
            {
                int n = r.Samples.Read(interleaved, read, interleaved.Length - read);
                if (n == 0)
                {
                    r.Reader.Position = 0;
                }
                read += n;
            }
            float[] planar = new float[interleaved.Length];
            for (int i = 0; i < interleaved.Length; i++)
            {
                planar[(i % channels) * samples + i / channels] = interleaved[i];
            }

            p_audio_data.sample_rate = format.SampleRate;
            p_audio_data.no_channels = channels;
            p_audio_data.no_samples = samples;
            p_audio_data.channel_stride_in_bytes = samples * 4;
            p_audio_data.p_data = Marshal.AllocHGlobal(planar.Length * 4);
            Marshal.Copy(planar, 0, p_audio_data.p_data, planar.Length);
            r.Delivered += samples;
            return frame_type_e.frame_type_audio;
        }

        public static void recv_free_audio_v2(IntPtr p_instance, ref audio_frame_v2_t p_audio_data)
        {
            Marshal.FreeHGlobal(p_audio_data.p_data);
        }

        /// <summary>
        /// Empty in this stub, since it never fills video or metadata frames, while the real
        /// library frees those frames' buffers here.
        /// </summary>
        public static void recv_free_video_v2(IntPtr p_instance, ref video_frame_v2_t p_video_data) { }

        public static void recv_free_metadata(IntPtr p_instance, ref metadata_frame_t p_metadata) { }

        /// <summary>
        /// Closes the file at once, even while a capture still reads it.
        /// </summary>
        public static void recv_destroy(IntPtr p_instance)
        {
            Receiver r = Get<Receiver>(p_instance);
            if (r == null)
            {
                return;
            }
            r.Reader.Dispose();
            lock (s_instances)
            {
                s_instances.Remove(p_instance);
            }
        }
    }
}
