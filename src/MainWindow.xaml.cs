using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ExerciseTimer
{
    /// <summary>
    /// The plan editor: edits AppLogic.CurrentPlan and opens the other windows.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string planFileFilter = "Exercise plans (*.xml)|*.xml|All files (*.*)|*.*";

        /// <summary>
        /// The one About window; closing it only hides it until the main window closes.
        /// </summary>
        private AboutWindow aboutWindow;

        public MainWindow()
        {
            InitializeComponent();
            // Created after this window, so that this one stays the application's main window.
            aboutWindow = new AboutWindow();
            showPlan();
        }

        /// <summary>
        /// Fills every field and the exercise list from the current plan.
        /// </summary>
        private void showPlan()
        {
            ExercisePlan plan = AppLogic.CurrentPlan;
            tbName.Text = plan.Name;
            tbSets.Text = plan.Sets.ToString();
            tbSecondsPerExercise.Text = plan.SecondsPerExercise.ToString();
            tbSecondsBetweenExercises.Text = plan.SecondsBetweenExercises.ToString();
            lbExercises.Items.Clear();
            foreach (string exercise in plan.ExerciseNames)
            {
                lbExercises.Items.Add(new UniqueString(exercise));
            }
            showTotalTime();
        }

        private void showTotalTime()
        {
            lblTotalTimeValue.Content = AppLogic.SecondsToTimeString(AppLogic.CurrentPlan.RecalculatePlanTimes());
        }

        /// <summary>
        /// Writes the list's entries into the plan, in the list's order.
        /// </summary>
        private void writeExercisesToPlan()
        {
            AppLogic.CurrentPlan.ExerciseNames = lbExercises.Items.Cast<UniqueString>().Select(exercise => exercise.UniqueValue).ToList();
            showTotalTime();
        }

        /// <summary>
        /// Writes a text box's number into the plan; text that is no number leaves the plan's value
        /// as it was.
        /// </summary>
        private void writeNumberToPlan(TextBox textBox, Action<int> setValue)
        {
            int value;
            if (int.TryParse(textBox.Text, out value))
            {
                setValue(value);
                showTotalTime();
            }
        }

        private void moveSelectedExercise(int offset)
        {
            int index = lbExercises.SelectedIndex;
            if (index < 0 || index + offset < 0 || index + offset >= lbExercises.Items.Count)
            {
                return;
            }
            object exercise = lbExercises.Items[index];
            lbExercises.Items.RemoveAt(index);
            lbExercises.Items.Insert(index + offset, exercise);
            lbExercises.SelectedIndex = index + offset;
            writeExercisesToPlan();
        }

        /// <summary>
        /// Asks whether to save unsaved changes.
        /// </summary>
        /// <returns>false when the action is to stop: on Cancel, or when the save fails or is cancelled.</returns>
        private bool askToSaveChanges()
        {
            if (!AppLogic.PlanHasUnsavedChanges)
            {
                return true;
            }
            MessageBoxResult result = MessageBox.Show(this,
                "The plan has unsaved changes. Save them?",
                Title,
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                return savePlan();
            }
            return result == MessageBoxResult.No;
        }

        private bool savePlan()
        {
            if (string.IsNullOrEmpty(AppLogic.CurrentPlan.FileName))
            {
                return savePlanAs();
            }
            return savePlanTo(AppLogic.CurrentPlan.FileName);
        }

        private bool savePlanAs()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = planFileFilter;
            dialog.FileName = AppLogic.CurrentPlan.FileName;
            if (dialog.ShowDialog(this) != true)
            {
                return false;
            }
            return savePlanTo(dialog.FileName);
        }

        private bool savePlanTo(string fileName)
        {
            if (AppLogic.SavePlan(fileName))
            {
                return true;
            }
            MessageBox.Show(this, "The plan could not be saved to " + fileName + ".", Title,
                MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        #region Event handling
        private void miNew_Click(object sender, RoutedEventArgs e)
        {
            if (askToSaveChanges())
            {
                AppLogic.MakeNewPlan();
                showPlan();
            }
        }

        private void miOpen_Click(object sender, RoutedEventArgs e)
        {
            if (!askToSaveChanges())
            {
                return;
            }
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = planFileFilter;
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }
            if (AppLogic.LoadPlan(dialog.FileName))
            {
                showPlan();
            }
            else
            {
                MessageBox.Show(this, dialog.FileName + " is missing or holds no exercise plan.", Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void miSave_Click(object sender, RoutedEventArgs e)
        {
            savePlan();
        }

        private void miSaveAs_Click(object sender, RoutedEventArgs e)
        {
            savePlanAs();
        }

        private void miExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void miConfiguration_Click(object sender, RoutedEventArgs e)
        {
            // A new window each time, since its Closing saves the settings.
            Configuration configuration = new Configuration();
            configuration.Owner = this;
            configuration.ShowDialog();
        }

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            aboutWindow.Show();
            aboutWindow.Activate();
        }

        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            AppLogic.CurrentPlan.Name = tbName.Text;
        }

        private void tbSets_TextChanged(object sender, TextChangedEventArgs e)
        {
            writeNumberToPlan(tbSets, value => AppLogic.CurrentPlan.Sets = value);
        }

        private void tbSecondsPerExercise_TextChanged(object sender, TextChangedEventArgs e)
        {
            writeNumberToPlan(tbSecondsPerExercise, value => AppLogic.CurrentPlan.SecondsPerExercise = value);
        }

        private void tbSecondsBetweenExercises_TextChanged(object sender, TextChangedEventArgs e)
        {
            writeNumberToPlan(tbSecondsBetweenExercises, value => AppLogic.CurrentPlan.SecondsBetweenExercises = value);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (tbNewExercise.Text.Length > 0)
            {
                lbExercises.Items.Add(new UniqueString(tbNewExercise.Text));
                writeExercisesToPlan();
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (lbExercises.SelectedIndex >= 0)
            {
                lbExercises.Items.RemoveAt(lbExercises.SelectedIndex);
                writeExercisesToPlan();
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            moveSelectedExercise(-1);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            moveSelectedExercise(1);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // The runner works on its own copy, so the plan can still be edited while it runs.
            new PlanRunner(AppLogic.CurrentPlan).Show();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!askToSaveChanges())
            {
                e.Cancel = true;
                return;
            }
            // The About window only hides while it may cancel its close; without this the
            // program would not end.
            aboutWindow.CanCancelClose = false;
            aboutWindow.Close();
        }
        #endregion
    }
}
