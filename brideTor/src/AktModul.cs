/*
 * Provides the current module's record id and a per-computer identifier. Id reads the ping timer's
 * record id on every access. Kennung looks up an option keyed by the executable's local path; if
 * there is none and Id is nonzero, it stores Id there and uses that.
 */
using Npgsql;
using System;

namespace brideTor
{
    public class AktModul
    {
        private static string _cacheKennung = "";

        public static int Id
        {
            get
            {
                return ErmittleModulId();
            }
        }
        public static string Kennung
        {
            get
            {
                return ModulKennung();
            }
        }
        private static string ModulKennung()
        {
            // An empty cache repeats the lookup on the next call, so while Id is 0 every call
            // queries again.
            if (_cacheKennung == "")
            {
                string modul = new Uri(System.Reflection.Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath;
                _cacheKennung = Option.LeseOption("yanis42System.ModulKennung", 0, AktComputer.Id, modul, "");
                if (_cacheKennung == "" && Id != 0)
                {
                    Option.SchreibeOption("yanis42System.ModulKennung", 0, AktComputer.Id, modul, Id.ToString());
                    _cacheKennung = Id.ToString();
                }
            }
            return _cacheKennung;
        }
        private static int ErmittleModulId()
        {
            return brideTor.Timer.Ping.DatensatzId;
        }
    }
}
