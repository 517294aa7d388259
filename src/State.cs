/*
 * Settings for one conversion, written to and read from XML by XmlSerializer;
 * AdditionalConversions nests the states of extra stream tabs beneath the first one.
 */
using System;

namespace NDIAudioDeembedder
{
    public class State
    {
        public string NdiSourceName { get; set; }
        public string SendType { get; set; }

        public string ReaperHost { get; set; }
        public string ReaperName { get; set; }

        public Int32 Latency { get; set; }
        public Int32 AsioChannelIndex { get; set; }
        public string AsioDriver { get; set; }
        public bool Autostart { get; set; }
        public Int32[] UseInputChannels { get; set; }
        public State[] AdditionalConversions { get; set; }
    }
}
