/*
 * Fills a WPF combo box with protocol choices whose Tag holds one of the protocol constants, and
 * reads the chosen constant back.
 */
using System;
using System.Windows.Controls;

namespace brideTor
{
    public static class FTPTools
    {
        /// <summary>
        /// Protocol codes used as combo-box Tags; UNKNOWN has no entry.
        /// </summary>
        public const int FTP = 1;
        public const int FTPS = 2;
        public const int SFTP = 3;
        public const int UNKNOWN = 0;

        public const int AUTO_SICHER = 1000;
        public const int AUTO_UNSICHER = 1001;
        public static void FuelleComboBoxMitProtokollen(ComboBox combo, int protokoll)
        {
            combo.Items.Clear();
            combo.Items.Add(new ComboBoxItem() { Content = "Automatische Erkennung (nur sichere Protkolle)", Tag = AUTO_SICHER});
            combo.Items.Add(new ComboBoxItem() { Content = "Automatische Erkennung (sichere und unsichere Protkolle)", Tag = AUTO_UNSICHER});
            combo.Items.Add(new ComboBoxItem() { Content = "SSH File Transfer Protocol / SFTP (sicher)", Tag = SFTP });
            combo.Items.Add(new ComboBoxItem() { Content = "FTP über TLS / FTPS (sicher)", Tag = FTPS });
            combo.Items.Add(new ComboBoxItem() { Content = "FTP (unsicher)", Tag = FTP });
            // If no item's Tag matches protokoll, the first entry (AUTO_SICHER) stays selected.
            // For example, protokoll 3 selects the SFTP entry.
            combo.SelectedIndex = 0;
            foreach(var itm in combo.Items)
            {
                ComboBoxItem cbItm = itm as ComboBoxItem;
                if(cbItm.Tag.ToString() == protokoll.ToString()) { combo.SelectedItem = cbItm; break; }
            }
        }
        public static int HoleProtokollAuswahl(ComboBox combo)
        {
            // With nothing selected the first entry is chosen, so a filled combo box yields
            // AUTO_SICHER rather than failing.
            if (combo.SelectedItem == null) combo.SelectedIndex = 0;
            return Convert.ToInt32((combo.SelectedItem as ComboBoxItem).Tag);
        }
    }
}
