/*
 * Holds a nullable price and a nullable reference price, with no table mapping.
 */
namespace brideTor.Models.Std
{
    public class ArtikelPreis
    {



        public decimal? Preis { get; set; }
        public decimal? ReferenzPreis { get; set; }

    }
}
