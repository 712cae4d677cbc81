/*
 * Edits the user's article export script, which is C# method-body text kept in
 * SCSettings.Settings.Script_ArtikelExport. Opening the window fills the editor from that setting.
 * The save button wraps the text in a generated class and compiles it with CS-Script, and only a
 * clean compile writes the text back and closes the window. On compile errors the dialog stays
 * open, returns to the first tab and lists each error, with line numbers shifted to match the
 * editor.
 */
using CSScriptLibrary;
using ShopifyConnector.ShopifyApi.Models.Product;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using brideTor;
using brideTor.Models.Std;

namespace ShopifyConnector.HauptDialog
{
    public partial class Script : FensterMitHilfe
    {
        public Script()
        {
            Handbuch = "admin";
            HilfeDatei = "artikel-import-skript-csv";

            InitializeComponent();
            InitDialog();

            // Focus is requested on Loaded, once the window exists, so the editor is ready for
            // typing as soon as it appears.
            Loaded += (sender, e) => { script_y42_sw.Focus(); };
        }

        private void InitDialog()
        {
            script_y42_sw.Text = SCSettings.Settings.Script_ArtikelExport;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This is set before every compile, so errors come back in the CodeDom form that the
            // catch block reads.
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

            try
            {
                // The editor text becomes the body of BearbeiteShopifyArtikel, so it can read
                // zaehler, y42Artikel and siArtikel, change siArtikel and call Log. The trailing
                // return supplies the result when the script has none. The compiled result is not
                // kept; this call only checks the code.
                CSScript.Evaluator.LoadCode(@"
            using System;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public ShopifyConnector.ShopifyApi.Models.Product.Product BearbeiteShopifyArtikel(int zaehler, brideTor.Models.Std.Artikel y42Artikel, ShopifyConnector.ShopifyApi.Models.Product.Product siArtikel)
                {
" + script_y42_sw.Text + @"
                    return siArtikel;
                }
                
                public string LogMsg {get;set;}
                private void Log(string text)
                {
                    /*
                     * Einfach nur den String zum Log hinzufügen
                     */     
                    LogMsg += text + ""\n\n"";
                }
            }");
            }
            catch (csscript.CompilerException ce)
            {
                // CompilerException has Errors property which is a standard compiler CompilerErrorCollection.
                var descriptions = (CompilerErrorCollection)ce.Data["Errors"];

                // ContinueWith runs on a pool thread, so both steps go through Dispatcher.Invoke.
                // The later delay lets the tab switch finish before the editor takes focus.
                Task.Delay(100).ContinueWith(_ => Dispatcher.Invoke(() => tabControl.SelectedIndex = 0));
                Task.Delay(200).ContinueWith(_ => Dispatcher.Invoke(() => script_y42_sw.Focus()));

                string errors = "";
                foreach (CompilerError msg in descriptions)
                {
                    // 7 Zeilen ziehen wir ab von dieser Meldung: die hat c# generiert. Die Zeilennummern in der CodeDom-Compiler-Error-Liste sind viel zu groß!
                    var errortext = msg.ErrorText.Replace("ShopifyConnector.ShopifyApi.Models.Product.Product", "ShopifyArtikel").Replace("brideTor.Models.Std.Artikel", "Y42Artikel");

                    errors += "Zeile: " + (msg.Line - 7) + " Spalte: " + msg.Column + " Fehler: " + msg.ErrorNumber + "\n" + errortext + "\n\n";
                }

                MessageBox.Show("In Ihrem Artikelexport Skript wurde mindestens ein Fehler gefunden:\n\n" + errors, "Skript-Fehler gefunden", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // This is reached only after a successful compile, so a script that fails to compile
            // is never saved.
            SCSettings.Settings.Script_ArtikelExport = script_y42_sw.Text;
            this.Close();
        }

        private void Button_Abbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (tabControl.SelectedIndex)
            {
                default:
                    HilfeDatei = "artikel-export-skript";
                    break;
            }
        }

    }
}
