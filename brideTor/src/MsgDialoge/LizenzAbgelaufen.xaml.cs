/*
 * Reports an expired licence for the named module and offers two buttons, each of which closes the
 * window and records its choice in ReadOnlyModus. Closing the window any other way ends the
 * process.
 */
using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for LizenzAbgelaufen.xaml
    /// </summary>
    public partial class LizenzAbgelaufen : Window
        {
        /// <summary>
        /// Defaults to true. Button_Click sets it false and Button1_Click sets it true; the value
        /// only reflects a choice after a button has closed the window.
        /// </summary>
        public Boolean ReadOnlyModus { get; private set; } = true;

        private Boolean ok = false;


        #region Allgemeine Funktionen


        public LizenzAbgelaufen(String modulname)
            {
            this.InitializeComponent();

            this.ueberschrift.Text = "Ihre gültige Lizenz für das Programm " + modulname + " ist leider abgelaufen."; ;
            }
        #endregion
        #region Button-Funktionen


        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.ReadOnlyModus = false;
            this.ok = true;
            this.Close();
            }




        private void Window_Closed(object sender, EventArgs e)
            {
            //wenn ok wurde gar nichts gemacht, so wir das Programm beendet
            if (!this.ok) Environment.Exit(0);
            }





        private void Button1_Click(object sender, RoutedEventArgs e)
            {
            this.ReadOnlyModus = true;
            this.ok = true;
            this.Close();
            }
        #endregion
        }
    }
