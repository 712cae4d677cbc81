/*
 * A plain message window: it only loads its layout, and its single handler closes it without
 * recording a result or ending the process.
 */
using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for SystemGesperrt.xaml
    /// </summary>
    public partial class SystemGesperrt : Window
        {

        #region Allgemeine Funktionen



        public SystemGesperrt()
            {
            this.InitializeComponent();

            }
        #endregion
        #region Button-Funktionen


        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            this.Close();
            }
        #endregion
        }
    }
