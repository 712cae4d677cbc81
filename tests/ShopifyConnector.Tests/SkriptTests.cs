using System.CodeDom.Compiler;
using System.Linq;
using CSScriptLibrary;
using ShopifyConnector.Skripte;
using Xunit;

namespace ShopifyConnector.Tests
{
    public class SkriptTests
    {
        /// <summary>
        /// The export script is compiled inside the generated class, as the Script dialog does; the
        /// dialog shows an error's line less the 7 generated lines before the user's text.
        /// </summary>
        [Fact]
        public void SkriptFehlerStehenInDerZeileDesBenutzers()
        {
            // In the program both assemblies that the script names are loaded; here their types load them.
            Assert.NotNull(new object[] { new ShopifyApi.Models.Product.Product(), new brideTor.Models.Std.Artikel() });
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;
            Assert.NotNull(CSScript.Evaluator.LoadCode(ExportArtikel.HEADER_ARTIKEL_EXPORT + "siArtikel.title = y42Artikel.Bezeichnung;" + ExportArtikel.FOOTER_ARTIKEL_EXPORT));

            var ex = Assert.Throws<csscript.CompilerException>(() => CSScript.Evaluator.LoadCode(
                ExportArtikel.HEADER_ARTIKEL_EXPORT + "siArtikel.title = y42Artikel.Bezeichnung;\nint zahl = \"Text\";" + ExportArtikel.FOOTER_ARTIKEL_EXPORT));
            var fehler = ((CompilerErrorCollection)ex.Data["Errors"]).Cast<CompilerError>().Single(e => !e.IsWarning);
            Assert.Equal(2, fehler.Line - 7);
        }
    }
}
