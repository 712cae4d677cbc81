/*
 * Tells the user that all licences for the named module are in use. It ends the whole process
 * unless the window is left through its button, with the ok flag linking that button to the Closed
 * handler.
 */
using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for KeineLizenzVorhanden.xaml
    /// </summary>
    public partial class KeineLizenzVorhanden : Window
        {
        private Boolean ok = false;




        /// <summary>
        /// Konstruktor
        /// </summary>
        public KeineLizenzVorhanden(string modulname, Int32 anzahl)
            {
            this.InitializeComponent();

            // Shows the licence count passed in; the text below continues the message for that
            // module.
            this.anz_lizenzen.Text = anzahl.ToString();

            this.inhalt_text.Text = "gültige Lizenzen für das Programm " + modulname + ".\n\n"
                + "Diese sind jedoch gerade alle in Verwendung.\n\n"
                + "Bitte aktivieren Sie weitere zusätzliche Lizenzen oder versuchen Sie es zu einem späteren Zeitpunkt erneut."
                ;
            }



        private void Button_Click(object sender, RoutedEventArgs e)
            {
            this.ok = true;
            this.Close();
            }



        /// <summary>
        /// Any other way of closing, such as the title-bar button, leaves ok false and calls
        /// Environment.Exit(0).
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
            {
            //wenn ok wurde gar nichts gemacht, so wir das Programm beendet
            if (!this.ok) Environment.Exit(0);
            }
        }
    }
