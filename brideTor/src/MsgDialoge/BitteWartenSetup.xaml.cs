using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for BitteWartenSetup.xaml
    /// </summary>
    public partial class BitteWartenSetup : Window
        {

        #region Allgemeine Funktionen


        /// <summary>
        /// Has no button or handler, so only code or the title bar closes it.
        /// </summary>
        public BitteWartenSetup()
            {
            this.InitializeComponent();
            }



        #endregion
        }
    }
