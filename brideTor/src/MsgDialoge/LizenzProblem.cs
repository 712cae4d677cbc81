/*
 * Modal WPF window that displays a caller-supplied problem text; its button handler closes it,
 * ending the blocking ShowDialog call.
 */
using System.Windows;

namespace brideTor.MsgDialoge {
    /// <summary>
    /// Interaction logic for LizenzProblem.xaml
    /// </summary>
    public partial class LizenzProblem : Window {
        public LizenzProblem() {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        public static void ShowDialog(string problem) {
            LizenzProblem wnd = new LizenzProblem();
            // The text must be set before showing, because ShowDialog blocks until closed.
            wnd.inhalt.Text = problem;
            // With no argument this resolves to Window's instance ShowDialog, not the static
            // string overload, so no cast is needed.
            wnd.ShowDialog();
        }
    }
}
