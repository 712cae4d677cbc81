/*
 * A message window with two buttons: one closes it, and the other opens a help page through
 * Process.Start and leaves the window open.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for KeinKontrollzentrumGefunden.xaml
    /// </summary>
    public partial class KeinKontrollzentrumGefunden : Window
        {





        /// <summary>
        /// Konstruktor
        /// </summary>
        public KeinKontrollzentrumGefunden()
            {
            this.InitializeComponent();
            }



        /// <summary>
        /// Only closes the window; no result is recorded and the process keeps running.
        /// </summary>
        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.Close();
            }



        private void Button1_Click(Object sender, RoutedEventArgs e)
            {
            Process.Start("https://hilfe.example/yanis42/kontrollzentrum");
            }
        }
    }
