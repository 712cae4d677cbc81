/*
 * Plain mutable holder for three strings, ISO2, ISO3 and Bezeichnung, without logic.
 */
namespace brideTor.Models.Tools {

    internal class CountryCodes {

        public string ISO2 { get; set; }
        public string ISO3 { get; set; }
        public string Bezeichnung { get; set; }

        public CountryCodes() {
        }

    }
}
