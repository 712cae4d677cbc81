/*
 * WPF window closed by its button handler; the static ShowDialog opens a new instance modally and
 * blocks until closed.
 */
using System.Windows;

namespace brideTor.MsgDialoge {
    /// <summary>
    /// Interaction logic for LizenzUebernommen.xaml
    /// </summary>
    public partial class LizenzUebernommen : Window {
        public LizenzUebernommen() {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        public static void ShowDialog() {
            // The cast calls Window's instance ShowDialog, since this parameterless static method
            // hides it by name.
            LizenzUebernommen wnd = new LizenzUebernommen();
            ((Window)wnd).ShowDialog();
        }

    }
}
