/*
 * Drives the form only through its controls, with its state file and sources kept in a fresh
 * temporary directory per test. The constructor creates that directory, points the environment
 * variables at it and writes the WAV sources before any test calls Open. WaitFor pumps the Windows
 * Forms message loop, so tests run on one thread while the form keeps working. Receive and Drain
 * use WaitFor to read UDP packets on port 58710, and Sample decodes their channel-planar float
 * payload. Each test builds a new Form1, and Dispose closes it before deleting the directory.
 */
using NAudio.Wave;
using NDIAudioDeembedder;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of shared/JOBS.md, run through Form1 as a user drives it. The sources are WAV files
/// whose channel c holds the constant (c + 1) / 10.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own random directory, and
    /// so its own state file and sources.
    /// </summary>
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private Form1 m_form;
    /// <summary>
    /// Receive overwrites this with each sender's endpoint through ref, so it only serves as a
    /// sink.
    /// </summary>
    private IPEndPoint m_any = new IPEndPoint(IPAddress.Any, 0);

    public JobTests()
    {
        Directory.CreateDirectory(m_dir);
        // Mono puts ApplicationData, and so state.xml, under XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_dir);
        // Both variables are process-wide, which is why the assembly turns off parallel test runs.
        Environment.SetEnvironmentVariable("NDI_STANDIN_DIR", m_dir);
        Environment.SetEnvironmentVariable("ASIO_STANDIN_FILE", Path.Combine(m_dir, "asio.out"));
        WriteSource("Quad", 4);
        WriteSource("Stereo", 2);
    }

    public void Dispose()
    {
        if (m_form != null && !m_form.IsDisposed)
        {
            m_form.Close();
        }
        Directory.Delete(m_dir, true);
    }

    private void WriteSource(string name, int channels)
    {
        // 48000 frames at 48000 Hz is one second of audio per source.
        using (var writer = new WaveFileWriter(Path.Combine(m_dir, name + ".wav"), WaveFormat.CreateIeeeFloatWaveFormat(48000, channels)))
        {
            float[] frame = Enumerable.Range(1, channels).Select(c => c / 10f).ToArray();
            for (int i = 0; i < 48000; i++)
            {
                writer.WriteSamples(frame, 0, channels);
            }
        }
    }

    private void Open()
    {
        m_form = new Form1();
        m_form.Show();
        // The second tab's "(PRO ONLY)" text is taken as the sign that the form has finished
        // loading.
        WaitFor(() => Get<TabControl>("tabControl1").TabPages[1].Text.EndsWith("(PRO ONLY)"));
    }

    private T Get<T>(string name) where T : Control
    {
        // The search is recursive, and Single throws when no control or more than one control has
        // the name.
        return (T)m_form.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Runs the UI until the condition holds, for at most ms milliseconds.
    /// </summary>
    private static bool WaitFor(Func<bool> condition, int ms = 3000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        // The body runs at least once even when the condition already holds, and the condition is
        // checked again after the deadline so the result reflects the final state.
        do
        {
            Application.DoEvents();
            Thread.Sleep(10);
        } while (!condition() && DateTime.Now < end);
        return condition();
    }

    private byte[] Receive(UdpClient listener, int ms = 3000)
    {
        // A 10 ms timeout keeps each blocking Receive short, so WaitFor can keep pumping the UI.
        // The SocketException raised on timeout is swallowed. Once a packet has arrived, ?? keeps
        // it. Returns null if nothing arrives within ms.
        listener.Client.ReceiveTimeout = 10;
        byte[] packet = null;
        WaitFor(() => { try { packet = packet ?? listener.Receive(ref m_any); } catch (SocketException) { } return packet != null; }, ms);
        return packet;
    }

    /// <summary>
    /// Lets frames that were already being sent arrive, then drops them.
    /// </summary>
    private void Drain(UdpClient listener)
    {
        // Always false, so this just pumps the UI for 100 ms.
        WaitFor(() => false, 100);
        while (listener.Available > 0)
        {
            listener.Receive(ref m_any);
        }
    }

    /// <summary>
    /// Picks the source and output, clicks Start and waits for the source's channels.
    /// </summary>
    private CheckedListBox StartStream(string sendType, string source = "Quad")
    {
        Get<ComboBox>("cmbSource").SelectedItem = source;
        Get<ComboBox>("cmbSendType").SelectedItem = sendType;
        Get<TextBox>("txtReaperHost").Text = "localhost";
        Get<TextBox>("txtReaperName").Text = "Deembedded";
        Get<Button>("btnStartStop").PerformClick();
        var channels = Get<CheckedListBox>("lstChannels");
        WaitFor(() => channels.Items.Count > 0);
        return channels;
    }

    private static float Sample(byte[] packet, int channel, int sample)
    {
        // Byte 40 holds the channel count and samples start at byte 47. For example, 2 channels in
        // 47 + 7680 bytes gives 7680 / 4 / 2 = 960 samples per channel, and channel 1, sample 0
        // starts at 47 + 960 * 4.
        int samples = (packet.Length - 47) / 4 / packet[40];
        return BitConverter.ToSingle(packet, 47 + (channel * samples + sample) * 4);
    }

    [Fact]
    public void Start_ShowsStreamTabWithPanelAndProTab()
    {
        Open();
        var tabs = Get<TabControl>("tabControl1");
        Assert.Equal(new[] { "Stream 1", "+ Add Stream (PRO ONLY)" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
        Assert.IsType<StreamPanel>(tabs.TabPages[0].Controls[0]);
    }

    [Fact]
    public void AddStreamTab_ShowsProMessageAndGoesBack()
    {
        Open();
        string message = null;
        var timer = new System.Windows.Forms.Timer() { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "PRO Version required");
            if (box != null)
            {
                // Mono keeps the message box's text in this field.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            }
        };
        timer.Start();
        var tabs = Get<TabControl>("tabControl1");
        tabs.SelectedIndex = 1;
        timer.Dispose();
        Assert.Equal("Adding multiple conversions requires PRO version", message);
        Assert.Equal(0, tabs.SelectedIndex);
        Assert.Equal(2, tabs.TabPages.Count);
    }

    [Fact]
    public void Sources_ListWavFilesAndFindOnesAddedLater()
    {
        Open();
        var sources = Get<ComboBox>("cmbSource");
        Assert.Equal(new[] { "Quad", "Stereo" }, sources.Items.Cast<string>());
        WriteSource("Later", 1);
        sources.DroppedDown = true;
        WaitFor(() => sources.Items.Count == 3);
        sources.DroppedDown = false;
        Assert.Equal(new[] { "Later", "Quad", "Stereo" }, sources.Items.Cast<string>());
    }

    [Fact]
    public void Channels_ListedAndTickedOnesApplyWhileRunning()
    {
        Open();
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 58710)))
        {
            var channels = StartStream("ReaStream");
            Assert.Equal(4, channels.Items.Count);
            // Nothing is sent while no channel is ticked.
            Assert.Null(Receive(listener, 300));

            channels.SetItemChecked(1, true);
            channels.SetItemChecked(3, true);
            Assert.Equal(2, Receive(listener)[40]);
            channels.SetItemChecked(3, false);
            // Drops the two-channel packets still in flight, so the next packet reflects the
            // untick.
            Drain(listener);
            byte[] packet = Receive(listener);
            Assert.Equal(1, packet[40]);
            Assert.Equal(0.2f, Sample(packet, 0, 0));
        }
    }

    [Fact]
    public void Asio_PlaysTickedChannelsFromTheFirstOutputChannel()
    {
        Open();
        Get<NumericUpDown>("numAsioChannel").Value = 1;
        Get<NumericUpDown>("numLatency").Value = 200;
        var channels = StartStream("ASIO");
        channels.SetItemChecked(1, true);
        channels.SetItemChecked(3, true);
        WaitFor(() => false, 1000);
        Get<Button>("btnStartStop").PerformClick();

        using (var reader = new WaveFileReader(Path.Combine(m_dir, "asio.out")))
        {
            Assert.Equal(3, reader.WaveFormat.Channels);
            float[] frame;
            int played = 0;
            while ((frame = reader.ReadNextSampleFrame()) != null)
            {
                // With First output 1, output 0 stays silent and ticked channels 1 and 3 (0.2,
                // 0.4) land on outputs 1 and 2, giving three output channels.
                Assert.Equal(0f, frame[0]);
                // Frames written before audio arrives are zero and are skipped.
                if (frame[1] != 0)
                {
                    Assert.Equal(new[] { 0.2f, 0.4f }, frame.Skip(1));
                    played++;
                }
            }
            // 4800 frames is 0.1 s at 48000 Hz.
            Assert.True(played > 4800, "played " + played);
        }
    }

    [Fact]
    public void ReaStream_SendsTickedChannelsInPacketLayout()
    {
        Open();
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 58710)))
        {
            var channels = StartStream("ReaStream");
            // Ticked in the order 3 then 1, yet channel 1 (0.2) comes first in the packet, so the
            // order follows the channel index.
            channels.SetItemChecked(3, true);
            channels.SetItemChecked(1, true);
            Drain(listener);
            byte[] packet = Receive(listener);
            // Header layout: magic at 0, total packet length at 4, 32-byte null-padded name at 8,
            // channel count at 40, sample rate at 41, payload byte count at 45.
            Assert.Equal("MRSR", Encoding.ASCII.GetString(packet, 0, 4));
            Assert.Equal(packet.Length, BitConverter.ToInt32(packet, 4));
            Assert.Equal("Deembedded", Encoding.ASCII.GetString(packet, 8, 32).TrimEnd('\0'));
            Assert.Equal(2, packet[40]);
            Assert.Equal(48000, BitConverter.ToInt32(packet, 41));
            Assert.Equal(960 * 2 * 4, BitConverter.ToInt16(packet, 45));
            Assert.Equal(47 + 960 * 2 * 4, packet.Length);
            Assert.Equal(0.2f, Sample(packet, 0, 959));
            Assert.Equal(0.4f, Sample(packet, 1, 0));

            // Three channels of 960 samples pass the 10240-byte payload: 853 samples, then 107.
            channels.SetItemChecked(0, true);
            Drain(listener);
            byte[] first = Receive(listener), second = Receive(listener);
            // Each sample frame of three float channels takes 12 bytes, and 10240 / 12 rounds down
            // to 853, so the remaining 960 - 853 = 107 samples go in a second packet. Sorting
            // makes the check independent of arrival order.
            Assert.Equal(new[] { 853 * 12, 107 * 12 }, new[] { first, second }.Select(p => (int)BitConverter.ToInt16(p, 45)).OrderByDescending(n => n));
        }
    }

    [Fact]
    public void Levels_ShowOneMeterPerDeembeddedChannel()
    {
        Open();
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 58710)))
        {
            var channels = StartStream("ReaStream");
            channels.SetItemChecked(1, true);
            channels.SetItemChecked(3, true);
            var levels = Get<FlowLayoutPanel>("pnlLevels");
            Assert.True(WaitFor(() => levels.Controls.Count == 2));
            // The sample values 0.2 and 0.4 are expected as meter values near 20 and 40, with one
            // step of slack for rounding.
            Assert.InRange(((ProgressBar)levels.Controls[0]).Value, 19, 20);
            Assert.InRange(((ProgressBar)levels.Controls[1]).Value, 39, 40);
        }
    }

    [Fact]
    public void StartStop_StopEndsOutputAndStartRunsAgain()
    {
        Open();
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 58710)))
        {
            var channels = StartStream("ReaStream");
            channels.SetItemChecked(2, true);
            Assert.NotNull(Receive(listener));

            var button = Get<Button>("btnStartStop");
            button.PerformClick();
            Assert.Equal("Start", button.Text);
            Drain(listener);
            Assert.Null(Receive(listener, 500));

            button.PerformClick();
            Assert.Equal("Stop", button.Text);
            byte[] packet = Receive(listener);
            // Channel 2 of Quad holds 0.3.
            Assert.Equal(0.3f, Sample(packet, 0, 0));
            button.PerformClick();

            // The same receiver, stopped and started again, sends again.
            var receiver = new NDIReceiver("Stereo", "localhost", "Again") { DeembedChannels = new[] { 1 } };
            // Builds a receiver directly, without the form, sending Stereo's channel 1 (0.2) under
            // the name "Again".
            receiver.Start();
            receiver.Stop();
            Drain(listener);
            receiver.Start();
            Assert.Equal(0.2f, Sample(Receive(listener), 0, 0));
            receiver.Stop();
        }
    }

    [Fact]
    public void Settings_KeptAcrossRestartAndAutostartRuns()
    {
        Open();
        Get<NumericUpDown>("numAsioChannel").Value = 2;
        Get<NumericUpDown>("numLatency").Value = 100;
        var channels = StartStream("ASIO");
        channels.SetItemChecked(0, true);
        channels.SetItemChecked(2, true);
        Get<CheckBox>("chkAutostart").Checked = true;
        m_form.Close();
        // Closing the form writes the state file that the second Open reads back.
        Assert.True(File.Exists(m_form.GetSaveFile()));

        Open();
        Assert.Equal("Quad", Get<ComboBox>("cmbSource").SelectedItem);
        Assert.Equal("ASIO", Get<ComboBox>("cmbSendType").SelectedItem);
        Assert.Equal(2, Get<NumericUpDown>("numAsioChannel").Value);
        Assert.Equal(100, Get<NumericUpDown>("numLatency").Value);
        Assert.Equal("localhost", Get<TextBox>("txtReaperHost").Text);
        Assert.Equal("Deembedded", Get<TextBox>("txtReaperName").Text);
        Assert.True(Get<CheckBox>("chkAutostart").Checked);
        // With Autostart saved, the reopened panel starts itself, so the button already reads
        // Stop.
        Assert.Equal("Stop", Get<Button>("btnStartStop").Text);
        channels = Get<CheckedListBox>("lstChannels");
        Assert.True(WaitFor(() => channels.Items.Count == 4));
        Assert.Equal(new[] { 0, 2 }, channels.CheckedIndices.Cast<int>());
        var levels = Get<FlowLayoutPanel>("pnlLevels");
        Assert.True(WaitFor(() => levels.Controls.Count == 2));
    }

    [Fact]
    public void UnreadableStateFile_IsIgnored()
    {
        // The form is created only to get the state file path and is never shown.
        using (var form = new Form1())
        {
            // The XML has no closing root and a non-numeric latency.
            File.WriteAllText(form.GetSaveFile(), "<State><Latency>many</Latency>");
        }
        Open();
        Assert.Null(Get<ComboBox>("cmbSource").SelectedItem);
        // Defaults after an unreadable file: no source selected, ASIO send type, Autostart off.
        Assert.Equal("ASIO", Get<ComboBox>("cmbSendType").SelectedItem);
        Assert.False(Get<CheckBox>("chkAutostart").Checked);
    }

    [Fact]
    public void GoneSource_StartsNoThread()
    {
        Open();
        // The file is deleted after Open has already listed it, so Stereo can still be chosen but
        // cannot be read.
        File.Delete(Path.Combine(m_dir, "Stereo.wav"));
        var channels = StartStream("ASIO", "Stereo");
        Assert.Empty(channels.Items);
        Get<Button>("btnStartStop").PerformClick();
        // After a second click the button still reads Start.
        Assert.Equal("Start", Get<Button>("btnStartStop").Text);
    }
}
