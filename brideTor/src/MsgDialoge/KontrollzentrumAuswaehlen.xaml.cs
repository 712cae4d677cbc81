using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for KontrollzentrumAuswaehlen.xaml
    /// </summary>
    public partial class KontrollzentrumAuswaehlen : Window
        {
        private Boolean ok = false;



        #region Allgemeine Funktionen


        public KontrollzentrumAuswaehlen()
            {
            this.InitializeComponent();
            }
        #endregion

        #region Window Functions


        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.ok = true;
            this.Close();
            }





        /// <summary>
        /// Abbrechen has no handler. As an IsCancel button it closes a modal dialog with ok still
        /// false, which ends the process here, just as the title bar does.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
            {
            //wenn ok wurde gar nichts gemacht, so wir das Programm beendet
            if (!this.ok) Environment.Exit(0);
            }
        #endregion
        }
    }
