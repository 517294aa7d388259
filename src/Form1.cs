/*
 * Hosts one tab per audio conversion: the first tab holds the designer-built panel and the last
 * tab acts as an add button, so extra stream tabs sit between them at indexes 1 to Count-2. On
 * Shown, saved settings are read from an XML file in the user's application data folder and passed
 * to the first panel. On closing, every panel's state is gathered into one State, written back to
 * that file, and the panels are disposed. Right-clicking a middle tab offers its removal through
 * the context menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NDIAudioDeembedder
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

            Shown += Form1_Shown;
            FormClosing += Form1_FormClosing;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            State s = streamPanel1.GetState();
            // More than two pages means at least one extra stream tab exists; those states are
            // nested under the first panel's state.
            if (tabControl1.TabPages.Count > 2)
            {
                List<State> states = new List<State>();
                for (int i = 1; i < tabControl1.TabPages.Count - 1; i++)
                {
                    states.Add((tabControl1.TabPages[i].Controls[0] as StreamPanel).GetState());
                }
                s.AdditionalConversions = states.ToArray();
            }

            // File.Create truncates any earlier file, so the saved XML holds only the tabs open
            // now.
            using (FileStream f = File.Create(GetSaveFile()))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(State));
                serializer.Serialize(f, s);
            }

            streamPanel1.Dispose();
            if (tabControl1.TabPages.Count > 2)
            {
                for (int i = 1; i < tabControl1.TabPages.Count - 1; i++)
                {
                    (tabControl1.TabPages[i].Controls[0] as StreamPanel).Dispose();
                }
            }
        }

        public string GetSaveFile()
        {
            // The folder is created on demand so that File.Create and File.OpenRead get a valid
            // path.
            if (!Directory.Exists(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"Elvovan", "NDIAudioDeEmbedder")))
            {
                Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Elvovan", "NDIAudioDeEmbedder"));
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Elvovan", "NDIAudioDeEmbedder" , "state.xml");
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            State s = null;
            // Any read or parse failure is swallowed and leaves s null, so the panel is then
            // initialized without saved settings.
            try
            {
                if (File.Exists(GetSaveFile()))
                {
                    using (FileStream f = File.OpenRead(GetSaveFile()))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(State));
                            s = (State)serializer.Deserialize(f);

                    }
                }

            }
            catch (Exception)
            {

            }

            streamPanel1.Initialize(s);

            tabPage2.Text += " (PRO ONLY)";
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting the last tab does not add a stream here; the selection is sent back to the
            // first tab.
            if (tabControl1.SelectedTab == tabPage2)
            {
                MessageBox.Show(this, "Adding multiple conversions requires PRO version", "PRO Version required", MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                tabControl1.SelectedTab = tabPage1;

            }
        }

        private void addConversion(State state)
        {
            TabPage page = new TabPage();
            // The label uses the page count before insertion: with the two default pages the new
            // tab is "Stream 2", inserted at index 1 just before the add tab.
            page.Text = "Stream " + (tabControl1.TabPages.Count);
            StreamPanel spnl = new StreamPanel();

            page.Controls.Add(spnl);
            spnl.Dock = DockStyle.Fill;
            
            tabControl1.TabPages.Insert(tabControl1.TabPages.Count - 1, page);
            tabControl1.SelectedTab = page;

            spnl.Initialize(state);
        }

        private void tabControl1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {

                var tc = (TabControl)sender;
                var p = e.Location;
                var r = tabControl1.GetTabRect(tc.SelectedIndex);
                // The menu appears only when the click lands on the selected tab's header and that
                // tab is neither the first stream nor the add tab.
                if (tabControl1.SelectedIndex >= 1 && tabControl1.SelectedIndex < tc.TabPages.Count - 1 && r.Contains(p))
                {
                    contextMenuStrip1.Show(tc, p);
                }
            }
        }

        private void removeStreamToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.TabPages.Remove(tabControl1.TabPages[tabControl1.SelectedIndex]);
        }
    }
}
