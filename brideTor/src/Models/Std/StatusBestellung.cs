using Dapper;

namespace brideTor.Models.Std
{
    public static class StatusBestellung
    {
        /// <summary>
        /// NEU equals the default of an unset int. ABGESCHLOSSEN is the highest code.
        /// </summary>
        public const int NEU = 0;
        public const int IN_BEARBEITUNG = 1000;
        public const int ABGESCHLOSSEN = 99999;


    }




}
