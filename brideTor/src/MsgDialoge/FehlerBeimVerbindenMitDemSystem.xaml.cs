/*
 * A message window with two buttons: one closes it, and the other opens a help page through
 * Process.Start.
 */
using System.Diagnostics;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for FehlerBeimVerbindenMitDemSystem.xaml
    /// </summary>
    public partial class FehlerBeimVerbindenMitDemSystem : Window
        {


        /// <summary>
        /// Konstruktor
        /// </summary>
        public FehlerBeimVerbindenMitDemSystem()
            {
            this.InitializeComponent();
            }



        private void Button_Click(object sender, RoutedEventArgs e)
            {
            this.Close();
            }



        /// <summary>
        /// Opens the help page without closing the window.
        /// </summary>
        private void Button1_Click(object sender, RoutedEventArgs e)
            {
            Process.Start("https://hilfe.example/yanis42/yanis42-grundsystem/xxx/freigabe-daten");
            }
        }
    }
