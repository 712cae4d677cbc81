namespace brideTor
{
    public static class LizenzEdition
    {
        /// <summary>
        /// Editions ascend in steps of 100. UNKNOWN lies above all of them.
        /// </summary>
        public const int ULTRALIGHT = 100;
        public const int LIGHT      = 200;
        public const int STANDARD   = 300;
        public const int PROFESSIONAL = 400;
        public const int ENTERPRISE = 500;

        public const int UNKNOWN = 90000;
    }
}
