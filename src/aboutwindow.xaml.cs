/*
 * Shows the about window. A hyperlink click starts a process with the link's Tag text, and while
 * CanCancelClose is true, closing is cancelled and the window is only hidden, so the same instance
 * can be shown again.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ExerciseTimer
{
    public partial class AboutWindow : Window
    {
        public bool CanCancelClose = true;

        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start((sender as Hyperlink).Tag.ToString());
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (CanCancelClose)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
