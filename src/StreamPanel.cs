using NAudio.Wave;
using NewTek;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NDIAudioDeembedder
{
    /// <summary>
    /// One stream: the source, the output and the channels to deembed, with a Start/Stop button and
    /// a level meter for each deembedded channel.
    /// </summary>
    public partial class StreamPanel : UserControl
    {
        private IntPtr m_finder;
        private NDIReceiver m_receiver;
        /// <summary>
        /// The ticked channels, kept while the list is empty so that they are ticked when it fills.
        /// </summary>
        private int[] m_useInputChannels = new int[0];

        public StreamPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the lists and shows the state's values; null keeps the defaults.
        /// </summary>
        public void Initialize(State state)
        {
            m_finder = NDIlib.find_create_v2();
            cmbSource_DropDown(this, EventArgs.Empty);
            cmbAsioDriver.Items.AddRange(AsioOut.GetDriverNames());
            cmbSendType.SelectedIndex = 0;
            if (cmbAsioDriver.Items.Count > 0)
            {
                cmbAsioDriver.SelectedIndex = 0;
            }
            if (state == null)
            {
                return;
            }

            if (state.NdiSourceName != null && !cmbSource.Items.Contains(state.NdiSourceName))
            {
                cmbSource.Items.Add(state.NdiSourceName);
            }
            cmbSource.SelectedItem = state.NdiSourceName;
            cmbSendType.SelectedItem = state.SendType;
            cmbAsioDriver.SelectedItem = state.AsioDriver;
            numAsioChannel.Value = state.AsioChannelIndex;
            numLatency.Value = state.Latency;
            txtReaperHost.Text = state.ReaperHost;
            txtReaperName.Text = state.ReaperName;
            m_useInputChannels = state.UseInputChannels ?? new int[0];
            chkAutostart.Checked = state.Autostart;
            if (state.Autostart)
            {
                StartStream();
            }
        }

        public State GetState()
        {
            return new State()
            {
                NdiSourceName = cmbSource.SelectedItem as string,
                SendType = cmbSendType.SelectedItem as string,
                AsioDriver = cmbAsioDriver.SelectedItem as string,
                AsioChannelIndex = (int)numAsioChannel.Value,
                Latency = (int)numLatency.Value,
                ReaperHost = txtReaperHost.Text,
                ReaperName = txtReaperName.Text,
                UseInputChannels = m_useInputChannels,
                Autostart = chkAutostart.Checked
            };
        }

        private void cmbSource_DropDown(object sender, EventArgs e)
        {
            uint count = 0;
            IntPtr sources = NDIlib.find_get_current_sources(m_finder, ref count);
            int size = Marshal.SizeOf(typeof(NDIlib.source_t));
            object selected = cmbSource.SelectedItem;
            cmbSource.Items.Clear();
            for (int i = 0; i < count; i++)
            {
                NDIlib.source_t source = (NDIlib.source_t)Marshal.PtrToStructure(sources + i * size, typeof(NDIlib.source_t));
                cmbSource.Items.Add(NDI.UTF.Utf8ToString(source.p_ndi_name));
            }
            cmbSource.SelectedItem = selected;
        }

        private void btnStartStop_Click(object sender, EventArgs e)
        {
            if (m_receiver == null)
            {
                StartStream();
            }
            else
            {
                StopStream();
            }
        }

        /// <summary>
        /// Every start makes a new NDIReceiver with the settings shown.
        /// </summary>
        private void StartStream()
        {
            string source = cmbSource.Text;
            if ("ReaStream".Equals(cmbSendType.SelectedItem))
            {
                m_receiver = new NDIReceiver(source, txtReaperHost.Text, txtReaperName.Text);
            }
            else
            {
                m_receiver = new NDIReceiver(source, cmbAsioDriver.Text, (int)numAsioChannel.Value, (int)numLatency.Value);
            }
            // Both events are raised on the receive thread. BeginInvoke does not wait for the UI
            // thread, which may itself be waiting in Stop for that thread.
            m_receiver.OnChannelsChanged += count => BeginInvoke(new Action<int>(ShowChannels), count);
            m_receiver.OnAudio += levels => BeginInvoke(new Action<float[]>(ShowLevels), levels);
            m_receiver.DeembedChannels = m_useInputChannels;
            m_receiver.Start();
            btnStartStop.Text = "Stop";
        }

        private void StopStream()
        {
            if (m_receiver != null)
            {
                m_receiver.Stop();
                m_receiver = null;
                btnStartStop.Text = "Start";
            }
        }

        /// <summary>
        /// Lists the source's channels and ticks the saved ones that it has.
        /// </summary>
        private void ShowChannels(int count)
        {
            int[] use = m_useInputChannels;
            lstChannels.Items.Clear();
            for (int ch = 0; ch < count; ch++)
            {
                lstChannels.Items.Add("Channel " + (ch + 1));
            }
            // Ticked after adding: Mono does not draw the ticks of Items.Add(item, true) on a refill.
            foreach (int ch in use.Where(ch => ch < count))
            {
                lstChannels.SetItemChecked(ch, true);
            }
            SetChannels(lstChannels.CheckedIndices.Cast<int>());
        }

        /// <summary>
        /// ItemCheck comes before the change, so the changed item is taken from the event.
        /// </summary>
        private void lstChannels_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            List<int> channels = lstChannels.CheckedIndices.Cast<int>().Where(ch => ch != e.Index).ToList();
            if (e.NewValue == CheckState.Checked)
            {
                channels.Add(e.Index);
            }
            SetChannels(channels);
        }

        private void SetChannels(IEnumerable<int> channels)
        {
            m_useInputChannels = channels.OrderBy(ch => ch).ToArray();
            if (m_receiver != null)
            {
                m_receiver.DeembedChannels = m_useInputChannels;
            }
        }

        /// <summary>
        /// One bar per deembedded channel, full at an RMS level of 1.
        /// </summary>
        private void ShowLevels(float[] levels)
        {
            if (pnlLevels.Controls.Count != levels.Length)
            {
                foreach (Control bar in pnlLevels.Controls.Cast<Control>().ToArray())
                {
                    bar.Dispose();
                }
                for (int i = 0; i < levels.Length; i++)
                {
                    pnlLevels.Controls.Add(new ProgressBar() { Size = new System.Drawing.Size(128, 10) });
                }
            }
            for (int i = 0; i < levels.Length; i++)
            {
                ((ProgressBar)pnlLevels.Controls[i]).Value = (int)(Math.Min(levels[i], 1f) * 100);
            }
        }
    }
}
