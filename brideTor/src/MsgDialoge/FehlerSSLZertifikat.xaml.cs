using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for FehlerSSLZertifikat.xaml
    /// </summary>
    public partial class FehlerSSLZertifikat : Window
        {
        private Boolean ok = false;

        #region Allgemeine Funktionen
        /// <summary>
        /// Konstruktor
        /// </summary>
        public FehlerSSLZertifikat()
            {
            this.InitializeComponent();
            }



        /// <summary>
        /// Der Aufruf als statische Eigenschaft
        /// </summary>
        public static new void ShowDialog()
            {
            // The static method hides Window.ShowDialog, so the cast is needed to reach the
            // inherited modal call.
            FehlerSSLZertifikat win = new FehlerSSLZertifikat();
            ((Window)win).ShowDialog();
            }
        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.ok = true;
            this.Close();
            }


        /// <summary>
        /// Beenden has no handler. As an IsCancel button it closes the modal dialog with ok still
        /// false, so both Beenden and the title bar end the process.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
            {
            //wenn ok wurde gar nichts gemacht, so wir das Programm beendet
            if (!this.ok) Environment.Exit(0);
            }
        #endregion
        }
    }
