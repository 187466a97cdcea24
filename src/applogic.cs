using System;
using System.Collections.Generic;
using System.IO;
using System.Speech.Synthesis;
using System.Xml;
using System.Xml.Serialization;
using ExerciseTimer.Properties;

namespace ExerciseTimer
{  
    /// <summary>
    /// Separates and holds all logic that has nothing to do with the UI.
    /// </summary>
    public class AppLogic
    {
        private static ExercisePlan plan = new ExercisePlan();
        private static ExercisePlan lastSavedPlan = new ExercisePlan();
        private static SpeechSynthesizer speech;
        private static List<string> voiceNames;
               
        /// <summary>
        /// The plan the user (a re)editing in the PlanEditor.
        /// </summary>
        public static ExercisePlan CurrentPlan
        {
            get { return plan; }
            set
            {
                plan = value;
            }
        }

        /// <summary>
        /// Speech synthesizer used for the announcements.
        /// </summary>
        public static SpeechSynthesizer Speech
        {
            get { return speech; }
        }

        /// <summary>
        /// Names to use in the Speech object.
        /// </summary>
        public static List<string> VoiceNames
        {
            get {
                // A copy is returned so callers cannot change the stored voice list.
                return new List<string>(voiceNames);
            }            
        }

        /// <summary>
        /// Returns true if the user made changes to the plan since his last save operation.
        /// </summary>
        public static bool PlanHasUnsavedChanges
        {
            get
            {
                // Only the fields compared by ExercisePlan.Equals count as changes; the file name
                // does not.
                return !plan.Equals(lastSavedPlan);
            }
        }

        public static void MakeNewPlan()
        {
            plan = new ExercisePlan();
            // Right after creating a new plan it counts as saved, so a fresh plan reports no
            // unsaved changes.
            lastSavedPlan = plan.GetDeepCopy();
        }

        /// <summary>
        /// Load the plan from disc.
        /// </summary>
        /// <param name="fullPath">full path and name of source file.</param>
        /// <returns>false when file doesn't exist on the passed string.</returns>
        public static bool LoadPlan(string fullPath)
        {
            try
            {
                FileInfo fiSource = new FileInfo(fullPath);
                if (fiSource.Exists)
                {
                    XmlSerializer xmlFileSerializer = new XmlSerializer(typeof(ExercisePlan));
                    // The reader is closed on every return, also on false or an exception, so the
                    // file is not left locked.
                    using (XmlReader xmlReader = XmlReader.Create(fiSource.FullName))
                    {
                        // CanDeserialize checks the root element, so a non-plan XML file returns false
                        // instead of throwing.
                        if (xmlFileSerializer.CanDeserialize(xmlReader))
                        {
                            plan = xmlFileSerializer.Deserialize(xmlReader) as ExercisePlan;
                            plan.FileName = fullPath;
                            // Times are rebuilt from the loaded names, since the per-exercise lists
                            // are not serialized.
                            plan.RecalculatePlanTimes();
                            lastSavedPlan = plan.GetDeepCopy();
                            xmlReader.Close();
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {

                // Any failure, including malformed XML or access errors, is reported only as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Save the plan to disc.
        /// </summary>
        /// <param name="fullPath">full path and name of file to write.</param>
        /// <returns>false when saving operation failed.</returns>
        public static bool SavePlan(string fullPath)
        {
			try
            {           
                FileInfo fiDest = new FileInfo (fullPath);

                XmlSerializer xmlFileSerializer = new XmlSerializer(typeof(ExercisePlan));
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = System.Text.Encoding.UTF8;

                // The writer is closed also when writing throws; an error on closing is caught below.
                using (XmlWriter xmlWriter = XmlWriter.Create(fiDest.FullName, settings))
                {
                    xmlFileSerializer.Serialize(xmlWriter, plan);
                    plan.FileName = fullPath;
                    xmlWriter.Flush();
                    xmlWriter.Close();
                    // The snapshot is taken only after the flush and close succeeded, so a failed
                    // write leaves the plan unsaved.
                    lastSavedPlan = plan.GetDeepCopy();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts seconds to a time string.
        /// </summary>
        /// <param name="totalSeconds">Total time in seconds.</param>
        /// <returns>Time string of format "HH:MM:SS".</returns>
        public static string SecondsToTimeString(int totalSeconds)
        {
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            int result = totalSeconds;

            // Example: 3725 gives 1 hour, 2 minutes, 5 seconds, shown as "01:02:05". Hours above
            // 99 get more digits.
            hours = result / 3600;
            result -= hours * 3600;
            
            minutes = result / 60;
            result -= minutes * 60;            
            
            seconds = result;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }

        static AppLogic()
        {
            speech = new SpeechSynthesizer();
            speech.Rate = 0;
            speech.Volume = 100;
            voiceNames = new List<string>();
            foreach (InstalledVoice voice in speech.GetInstalledVoices())
            {
                if (voice.Enabled)
                {
                    voiceNames.Add(voice.VoiceInfo.Name);
                }
            }
            // The voice is chosen only when the stored setting matches an enabled voice; otherwise
            // the synthesizer's own default is kept.
            foreach (string name in voiceNames)
            {
                if (name.Equals(Settings.Default.VoiceName))
                {
                    speech.SelectVoice(name);
                    speech.SetOutputToDefaultAudioDevice();
                    break;
                }
            }
            // With no enabled voices, output goes nowhere so speaking calls still work silently.
            if (voiceNames.Count == 0)
            {
                speech.SetOutputToNull();
            }
        }
    }
}
