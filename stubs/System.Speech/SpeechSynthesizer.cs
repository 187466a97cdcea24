// Stand-in for the Windows speech engine (System.Speech), for the tests only: the System.Speech
// package throws PlatformNotSupportedException off Windows. It holds only the members that
// src/applogic.cs calls and stands for a machine with no voices installed.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        public int Rate { get; set; }

        public int Volume { get; set; }

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            return new List<InstalledVoice>().AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            // No voice is installed here, so no name can be selected.
            throw new ArgumentException("No matching voice is installed or the voice was disabled.", "name");
        }

        public void SetOutputToDefaultAudioDevice()
        {
        }

        public void SetOutputToNull()
        {
        }
    }

    public class InstalledVoice
    {
        public bool Enabled { get; set; }

        public VoiceInfo VoiceInfo { get; set; }
    }

    public class VoiceInfo
    {
        public string Name { get; set; }
    }
}
