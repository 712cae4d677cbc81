using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace brideTor
{
    /// <summary>
    /// Fenster, dessen F1 die Hilfeseite HilfeDatei aus dem Handbuch Handbuch öffnet.
    /// </summary>
    public class FensterMitHilfe : Window
    {
        public string Handbuch { get; set; } = "";
        public string HilfeDatei { get; set; } = "";

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.F1)
            {
                Process.Start("https://hilfe.example/yanis42/" + Handbuch + "/" + HilfeDatei);
                e.Handled = true;
            }
        }
    }
}
