/*
 * WPF window whose button handler closes it; the static ShowDialog builds a new instance and shows
 * it modally, returning once closed.
 */
using System.Windows;

namespace brideTor.MsgDialoge {
    /// <summary>
    /// Interaction logic for KeinInternet.xaml
    /// </summary>
    public partial class KeinInternet : Window {
        public KeinInternet() {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        public static void ShowDialog() {
            // The cast reaches Window's instance ShowDialog, which this parameterless static
            // method hides by name.
            KeinInternet wnd = new KeinInternet();
            ((Window)wnd).ShowDialog();
        }
    }
}
