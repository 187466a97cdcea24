/*
 * Runs a plan in a window, counting down once per second. The constructor copies the plan, strips
 * time prefixes from the names and starts in the break before the first exercise. The first
 * Activated event creates the DispatcherTimer, and each tick switches between break and exercise
 * when the phase counter runs out, speaks and plays signals according to the settings, decrements
 * both counters and redraws through updateUIstate. The Space key toggles pause, closing stops the
 * timer, speech and sounds, and threadLock guards the state shared by construction, activation,
 * ticks and key handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ExerciseTimer
{
    public partial class PlanRunner : Window
    {
        /// <summary>
        /// Pack URIs of the wave resources: the high ding marks exercise signals and the low one
        /// marks break signals.
        /// </summary>
        private static Uri uriExerciseDing = new Uri("pack://application:,,,/Resources/dinghigh.wav");
        private static Uri uriBreakDing = new Uri("pack://application:,,,/Resources/dinglow.wav");
        private static SolidColorBrush brushExercise = new SolidColorBrush(Color.FromArgb(255, 0, 160, 0));
        private static SolidColorBrush brushBreak = new SolidColorBrush(Color.FromArgb(255, 0, 160, 160));
        private MyLock threadLock;
        private System.Media.SoundPlayer spExerciseDing;
        private System.Media.SoundPlayer spBreakDing;
        private System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// True from construction until the first activation, which starts the timer.
        /// </summary>
        private bool init;

        private ExercisePlan runningPlan;
        private int runningSet;
        private int runningExercise;
        private bool runningPaused;
        /// <summary>
        /// runningSet and runningExercise are zero-based indexes. currentTimeLeft counts the
        /// current phase down, currentTimeMax is that phase's full length for the bar, and
        /// totalTimeLeft counts down the whole plan.
        /// </summary>
        private bool onBreak = true;
        private int totalTimeLeft;
        private int currentTimeLeft;
        private int currentTimeMax;

        public PlanRunner(ExercisePlan sourcePlan)
        {
            InitializeComponent();
            spExerciseDing = new System.Media.SoundPlayer(System.Windows.Application.GetResourceStream(uriExerciseDing).Stream);
            spBreakDing = new System.Media.SoundPlayer(System.Windows.Application.GetResourceStream(uriBreakDing).Stream);
            if (sourcePlan == null)
            {
                throw new ArgumentNullException("sourcePlan");
            }
            // GetDeepCopy already computes ExerciseTimes and ExerciseBreaks from the names with
            // their time prefixes, so stripping the prefixes below does not reset the times to the
            // defaults; recalculating after the loop would.
            runningPlan = sourcePlan.GetDeepCopy();

            // strip time information, keep only the exercise name after the last separator
            for (int i = 0; i < runningPlan.ExerciseNames.Count; i++)
            {
                int lastIndexOfColon = runningPlan.ExerciseNames[i].LastIndexOf(':');
                if (lastIndexOfColon != -1)
                {
                    // Substring keeps the colon and Remove drops it, so "40:15:Dipps" becomes
                    // ":Dipps" and then "Dipps". Names without a colon stay as they are.
                    string newExerciseNameString = runningPlan.ExerciseNames[i].Substring(lastIndexOfColon);
                    runningPlan.ExerciseNames[i] = newExerciseNameString.Remove(0,1);
                }
            }

            // Break and exercise seconds of all sets. For example, one exercise with 30 and 10
            // over 2 sets gives 80.
            totalTimeLeft = runningPlan.TotalPlanSeconds;

            // An empty plan leaves the counters at 0. Ticks then do nothing, and the window shows
            // the finished state because totalTimeLeft is 0.
            if (runningPlan.ExerciseNames.Count > 0)
            {
                runningSet = 0;
                runningExercise = 0;
                onBreak = true;
                // Each exercise is preceded by its own break, so running starts in break 0.
                currentTimeLeft = runningPlan.ExerciseBreaks[0];
                currentTimeMax = currentTimeLeft;
            }

            threadLock = new MyLock();
            lock (threadLock)
            {
                init = true;
            }
        }

        #region Event handling and UI logic
        private void window_Closing(object sender, CancelEventArgs e)
        {
            timer.Stop();
            AppLogic.Speech.SpeakAsyncCancelAll();
            spExerciseDing.Stop();
            spBreakDing.Stop();
        }

        private void window_Activated(object sender, EventArgs e)
        {
            // Activated fires every time the window gains focus, so the flag limits timer creation
            // to the first time.
            if (init)
            {
                lock (threadLock)
                {
                    init = false;
                }
                updateUIstate();
                // DispatcherTimer ticks run on the window's thread, here with the highest
                // dispatcher priority.
                timer = new DispatcherTimer(DispatcherPriority.Send);
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
        }

        private void updateUIstate()
        {
            if (runningPaused)
            {
                this.lblSeconds.Content = "paused";
            }
            else
            {
                this.lblSeconds.Content = currentTimeLeft;
            }
            rectBar.Fill = onBreak ? brushBreak : brushExercise;

            double barFloat = 0;
            // currentTimeLeft is -1 after the last tick of a phase, so the bar is left empty then.
            // A phase of 1 second (or none) also shows an empty bar.
            if (currentTimeMax > 1 && currentTimeLeft >= 0)
            {
                // Dividing by max-1 makes the bar full on the first shown value after a tick: with
                // max 10, the value 9 gives 9/9 = 1. On first activation max itself is shown, so
                // the ratio is capped at 1 to keep the bar inside its background.
                barFloat = Math.Min(1.0, Convert.ToDouble(currentTimeLeft) / Convert.ToDouble(currentTimeMax-1));
            }
            rectBar.Width = barFloat * rectBarBack.ActualWidth;

            // The set index is zero-based, so it is shown plus one.
            lblSet.Content = string.Format("Set {0} of {1}", runningSet + 1, runningPlan.Sets);
            lblTime.Content = AppLogic.SecondsToTimeString(totalTimeLeft);

            if (totalTimeLeft == 0 && !runningPaused)
            {
                lblCurrentExercise.Content = "Plan finished.";
                lblSeconds.Content = 0;
                lblNextExercise.Content = "";
            }
            else
            {
                if (runningExercise < runningPlan.ExerciseNames.Count)
                {
                    // Example with three exercises while on index 2: in set 1 of 2 the next label
                    // shows index 0, and in the last set it stays empty.
                    int nextExercise = runningExercise + 1;
                    if (nextExercise == runningPlan.ExerciseNames.Count)
                    {
                        if (runningSet + 1 < runningPlan.Sets)
                        {
                            //loop mid workout to first move
                            nextExercise = 0;
                        }
                        else
                        {
                            //dont show next move
                            nextExercise = -1;
                        }
                    }                    
                    lblCurrentExercise.Content = onBreak ? "Break" : runningPlan.ExerciseNames[runningExercise];
                    // In a break, the next label shows the exercise the break leads into, which is
                    // runningExercise, because the index is advanced when the break starts.
                    lblNextExercise.Content = onBreak ? runningPlan.ExerciseNames[runningExercise] : nextExercise == -1 ? "" : runningPlan.ExerciseNames[nextExercise];
                }
            }
        }

        private void speak(string contextSensitiveString, string exerciseName, int seconds)
        {
            // Announcement templates use '*' for the exercise name and '#' for the seconds.
            string cleanString = contextSensitiveString.Replace("*", exerciseName);
            cleanString = cleanString.Replace("#", seconds.ToString());
            AppLogic.Speech.SpeakAsync(cleanString);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // TryEnter skips this tick instead of waiting when another thread holds the lock. The
            // finally below releases it on every path, including the early return.
            if (Monitor.TryEnter(threadLock))
            {
                try
                {
                    if (!runningPaused && runningPlan.ExerciseNames.Count > 0)
                    {
                        // automatic workout End
                        bool justWentOnBreak = false;
                        // Once the whole plan has counted down, the timer is stopped for good.
                        if (totalTimeLeft <= 0)
                        {
                            timer.Stop();
                            return;
                        }


                        // change state
                        if (currentTimeLeft <= 0 && totalTimeLeft > 0)
                        {
                            onBreak = !onBreak;
                            if (onBreak)
                            {
                                justWentOnBreak = true;
                                if (runningExercise + 1 < runningPlan.ExerciseNames.Count)
                                {
                                    runningExercise++;
                                }
                                else
                                {
                                    // next set
                                    if (runningSet + 1 < runningPlan.Sets)
                                    {
                                        runningExercise = 0;
                                        runningSet++;
                                    }
                                }
                            }
                            if (!onBreak)
                            {
                                currentTimeLeft = runningPlan.ExerciseTimes[runningExercise];
                                currentTimeMax = currentTimeLeft;
                            }
                            else
                            {
                                currentTimeLeft = runningPlan.ExerciseBreaks[runningExercise];
                                currentTimeMax = currentTimeLeft;
                            }
                        }

                        // give announcements:
                        if (currentTimeLeft >= 0)
                        {
                            //break
                            if (onBreak)
                            {
                                // Precedence in a break: the next-exercise announcement at the
                                // configured second suppresses the break announcement. Either of
                                // these suppresses the generic announcement, which also never
                                // sounds at 0.
                                bool announceNextExercise = currentTimeLeft == Properties.Settings.Default.AnnounceAtBreakSecond;
                                bool announceWentIntoBreak = announceNextExercise ? false : justWentOnBreak;
                                bool signGenericAnnouncement = !announceNextExercise &&
                                    !announceWentIntoBreak &&
                                    Properties.Settings.Default.GenericAnnouncementDuringBreak &&
                                    ((currentTimeLeft % Properties.Settings.Default.GenericAnnouncementInterval) == 0) &&
                                    (currentTimeLeft != 0);

                                if (announceNextExercise)
                                {
                                    speak(Properties.Settings.Default.NextExerciseAnnouncement, runningPlan.ExerciseNames[runningExercise], currentTimeLeft);
                                }
                                if (announceWentIntoBreak)
                                {
                                    // The break announcement speaks the full break length, not the
                                    // seconds left.
                                    speak(Properties.Settings.Default.BreakAnnouncement, runningPlan.ExerciseNames[runningExercise], currentTimeMax);
                                }
                                if (signGenericAnnouncement)
                                {
                                    speak(Properties.Settings.Default.GenericAnnouncement, runningPlan.ExerciseNames[runningExercise], currentTimeLeft);
                                }

                                // The ding fires at every multiple of the interval, 0 included.
                                if (Properties.Settings.Default.SignalSoundDuringBreak &&
                                    ((currentTimeLeft % Properties.Settings.Default.SignalSoundInterval) == 0)
                                    )
                                {
                                    spBreakDing.Play();
                                }
                            }

                            // exercise
                            else
                            {
                                // Unlike in a break, the generic announcement can also sound at 0
                                // during an exercise.
                                bool signGenericAnnouncement = Properties.Settings.Default.GenericAnnouncementDuringExercise &&
                                                    ((currentTimeLeft % Properties.Settings.Default.GenericAnnouncementInterval) == 0);
                                if (signGenericAnnouncement)
                                {
                                    speak(Properties.Settings.Default.GenericAnnouncement, runningPlan.ExerciseNames[runningExercise], currentTimeLeft);
                                }

                                if (Properties.Settings.Default.SignalSoundDuringExercise &&
                                    ((currentTimeLeft % Properties.Settings.Default.SignalSoundInterval) == 0)
                                    )
                                {
                                    spExerciseDing.Play();
                                }
                            }
                        }

                        // count down
                        if (totalTimeLeft > 0)
                        {
                            // totalTimeLeft stops at 0, while currentTimeLeft can go below 0,
                            // which the next tick treats as the end of the phase.
                            totalTimeLeft--;
                        }
                        currentTimeLeft--;

                        updateUIstate();
                    }
                }
                catch (Exception ex)
                {
                    // Any error in a tick is shown in a message box, and the timer keeps running.
                    MessageBox.Show(
                            ex.Message,
                            "Sorry, an Exception occured:",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                }
                finally
                {
                    Monitor.Exit(threadLock);
                }
            }
        }

        private void window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                lock (threadLock)
                {
                    // Pause cannot be toggled once the plan is done, so the finished message is
                    // never replaced by "paused". While paused, the timer keeps ticking but each
                    // tick does nothing.
                    if (totalTimeLeft != 0)
                    {
                        runningPaused = !runningPaused;
                    }
                    updateUIstate();
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// An empty class whose instance serves only as the lock object.
    /// </summary>
    public class MyLock
    {
        public MyLock()
        {
        }
    }
}
