using System;
using System.ComponentModel;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;

namespace ExerciseTimer
{
    /// <summary>
    /// Interaction logic for Configuration.xaml
    /// </summary>
    public partial class Configuration : Window
    {
        /// <summary>
        /// wird auf true gesetzt, wähend der Konstruktor ausgeführt wird
        /// </summary>
        private Boolean initialization;

        /// <summary>
        /// Konstruktor für die Seite Configuration: Hier sind sämtliche Einstellungen enthalten,
        /// die in die Configuration.XAML-Datei eingetragen sind
        /// </summary>
        public Configuration()
        {
            // InitializeComponent already creates the combo box with its placeholder item, so
            // index 0 always means "no speech output" and real voices start at index 1.
            InitializeComponent();

            initialization = true;

            ExerciseTimer.Properties.Settings.Default.Reload();

            // Counts in step with Items.Add, so after each add it equals the new item's index;
            // e.g. the third voice ends up at index 3.
            int iDDLIndex = 0;
            ddlVoice.SelectedIndex = 0;
            // erste Zeile ist Vorgabewert okay
            foreach (String stVoice in AppLogic.VoiceNames)
            {
                // Adding items and setting SelectedIndex raise SelectionChanged; the
                // initialization flag makes the handler return, so the stored VoiceName is not
                // overwritten while the list is being filled.
                ddlVoice.Items.Add(stVoice);
                iDDLIndex ++;
                if (stVoice.Equals(ExerciseTimer.Properties.Settings.Default.VoiceName))
                {
                    ddlVoice.SelectedIndex = iDDLIndex;
                }
            }
            initialization = false;

            // If the stored voice name is not among the installed voices, index 0 stays selected
            // and output goes to null.
            if (ddlVoice.SelectedIndex != 0)
            {
                AppLogic.Speech.SelectVoice(ExerciseTimer.Properties.Settings.Default.VoiceName);
                // Queued text is cancelled and the loop waits while the state is Speaking before
                // the output target is switched.
                stopAllSpeech();
                AppLogic.Speech.SetOutputToDefaultAudioDevice();
            }
            else
            {
                stopAllSpeech();
                AppLogic.Speech.SetOutputToNull();
            }
        }

        /// <summary>
        /// Schaltet die Sprachausgabe ab, ohne dass noch irgendeinText in der Schlange steht
        /// </summary>
        private static void stopAllSpeech()
        {
            AppLogic.Speech.SpeakAsyncCancelAll();
            do
            {
                // ewig warten, bis der Speech fertgi ist
            } while (AppLogic.Speech.State == SynthesizerState.Speaking);
        }

        /// <summary>
        /// Wird aktiviert, wenn die Seite angezeigt wird: Damit wird die Fensterhöhe
        /// auf die aktuelle Höhe festgelegt
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // Pinning min and max to the current height lets the window be resized only in width.
            this.MinHeight = this.Height;
            this.MaxHeight = this.Height;
        }

        /// <summary>
        /// Stimme testen: Wird aufgerufen, wenn man auf "Testen" in der Konfiguration-Box drückt
        /// </summary>
        private void btnTestVoice_Click(object sender, RoutedEventArgs e)
        {
            // The sliders snap to whole ticks, so the conversion yields integers in -10..10 for
            // rate and 0..100 for volume.
            AppLogic.Speech.Rate = Convert.ToInt32(slVoiceRate.Value);
            AppLogic.Speech.Volume = Convert.ToInt32(slVoiceVolume.Value);
            AppLogic.Speech.SpeakAsync(tbTestString.Text);
        }

        /// <summary>
        /// Die DropDownList mit den Stimmen: Jedesmal wenn ein Element ausgewählt wird,
        /// soll die Stimme ausgewählt werden
        /// </summary>
        private void ddlVoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (initialization)
            {
                return;
            }
            // For the placeholder item SelectedItem is a ComboBoxItem, not a string, so VoiceName
            // becomes null there.
            ExerciseTimer.Properties.Settings.Default.VoiceName = (sender as ComboBox).SelectedItem as String;

            if ((sender as ComboBox).SelectedIndex != 0)
            {
                AppLogic.Speech.SelectVoice(ExerciseTimer.Properties.Settings.Default.VoiceName);
                stopAllSpeech();
                AppLogic.Speech.SetOutputToDefaultAudioDevice();
            }
            else
            {
                stopAllSpeech();
                AppLogic.Speech.SetOutputToNull();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ExerciseTimer.Properties.Settings.Default.Save();
        }

        private void slVoiceRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AppLogic.Speech.Rate = Convert.ToInt32((sender as Slider).Value);
        }

        private void slVoiceVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AppLogic.Speech.Volume = Convert.ToInt32((sender as Slider).Value);
        }
    }
}
