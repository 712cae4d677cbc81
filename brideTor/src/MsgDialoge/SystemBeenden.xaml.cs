/*
 * Holds a window that the user cannot dismiss until the database query finds no active computers,
 * then closes itself. A dispatcher timer and the Loaded event both call ZeigeComputer, which shows
 * the names in the grid and, on an empty result, sets allowClosing and closes. A window hook grays
 * the system-menu Close item and swallows WM_CLOSE until then.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Npgsql;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for SystemBeenden.xaml
    /// </summary>
    public partial class SystemBeenden : Window
        {
        /// <summary>
        /// When true, the query leaves out rows for the current computer and the current user; it
        /// is set once by the constructor.
        /// </summary>
        private readonly Boolean ignoreOwn = true;
        /// <summary>
        /// Only ZeigeComputer sets this, right before closing, when the query returns no rows.
        /// </summary>
        private Boolean allowClosing = false;



        #region KillButton-Deaktivieren

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;

        /// <summary>
        /// Standard Win32 values: SC_CLOSE is the system-menu Close command, and WM_SHOWWINDOW and
        /// WM_CLOSE (0x10) are the messages the hook watches.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        private const int WM_SHOWWINDOW = 0x00000018;

        private const Int32 WM_CLOSE = 16;


        #endregion
        #region Allfkt



        public SystemBeenden(Boolean ignoreOwn)
            {
            this.ignoreOwn = ignoreOwn;

            this.InitializeComponent();

            //Ändert den Bildschirminhalt alle 2 Sekunden
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += this.DispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            dispatcherTimer.Start();
            // Stops the timer along with the window, so ticks do not keep querying after the
            // window has closed.
            this.Closed += (sender, e) => dispatcherTimer.Stop();
            //gleich beim ersten anzeigen mal was machen
            this.Loaded += (sender, e) => this.ZeigeComputer();
            }



        private void DispatcherTimer_Tick(Object sender, EventArgs e)
            {
            //Übersicht der Computer anzeigen
            this.ZeigeComputer();
            }



        /// <summary>
        /// eine Übersicht der Computer im Datenverzeichnis anzeigen
        /// </summary>
        private void ZeigeComputer()
            {
            // Connection
            using (NpgsqlConnection con = new NpgsqlConnection(DB.ConnectionString))
                {
                con.Open();

                //Abfrage erstellen
                DataTable dataTable = new DataTable();
                // Selects distinct computer names that have a module whose ping is at most one
                // minute older than y42.utc_now(). For example, a module last pinged 61 seconds
                // ago no longer counts.
                String cmdm = "select distinct c.name " +
                    "from y42.computer c, y42.module m " +
                    "where (c.id = m.id_computer) AND (m.ping >= (y42.utc_now() + interval '-1 minute'))";

                //Computerdaten abfragen wenn dieser nicht mit angezeigt werden soll
                if (this.ignoreOwn) cmdm += " and (id_computer != @idc) and (id_benutzer != @idb)";

                using (NpgsqlCommand cmd = new NpgsqlCommand(cmdm, con))
                    {
                    //wenn um den eigenen idPC bereinigt werden soll
                    if (this.ignoreOwn)
                        {
                        // Both appended conditions must hold, so a row is dropped if either its
                        // computer or its user is the current one.
                        cmd.Parameters.AddWithValue("@idc", AktComputer.Id);
                        cmd.Parameters.AddWithValue("@idb", AktBenutzer.Id);
                        }

                    NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dataTable);
                    }

                //und setzen
                this.dataGrid_Computer.ItemsSource = dataTable.DefaultView;

                //wenn die Tabelle leer ist, Nachruf ausführen
                if (dataTable.Rows.Count == 0)
                    {
                    // Set before Close so the hook stops swallowing WM_CLOSE. An empty result on
                    // the first Loaded call closes the window at once.
                    this.allowClosing = true;
                    this.Close();
                    }
                }
            }



        #endregion
        #region Windows Funktionen



        protected override void OnSourceInitialized(EventArgs e)
            {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                {
                source.AddHook(this.HwndSourceHook);
                }
            }


        /// <summary>
        /// Tasten etc. verarbeiten
        /// </summary>
        private IntPtr HwndSourceHook(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
            {
            switch (msg)
                {
                // Grays the Close item each time the window is shown, which also disables the
                // title-bar close button.
                case WM_SHOWWINDOW:
                    IntPtr hMenu = GetSystemMenu(hwnd, false);
                    if (hMenu != IntPtr.Zero)
                        {
                        EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
                        }
                    break;

                // Marking the message as handled keeps default processing from closing the window.
                case WM_CLOSE:
                    if (!this.allowClosing)
                        handled = true;
                    break;
                }

            return IntPtr.Zero;
            }





            #endregion
            #region Button-Funktionen




            #endregion
        }
    }
