using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for FehlerEinstellungen.xaml
    /// </summary>
    public partial class FehlerEinstellungen : Window
        {

        #region Allgemeine Funktionen
        /// <summary>
        /// Konstruktor
        /// </summary>
        public FehlerEinstellungen()
            {
            this.InitializeComponent();
            }



        /// <summary>
        /// Schliesst das Fenster
        /// </summary>
        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.Close();
            }
        /// <summary>
        /// Der Aufruf als statische Eigenschaft
        /// </summary>
        public static void ShowDialog(String text)
            {
            // Overloads Window.ShowDialog by its parameter list, so the call below resolves to the
            // inherited parameterless one and blocks until the window closes. The text is set
            // before the window is shown.
            FehlerEinstellungen win = new FehlerEinstellungen();
            win.inhalt.Text = text;
            win.ShowDialog();
            }
        #endregion
        }
    }
