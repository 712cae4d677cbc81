/*
 * Imports new shop orders into the database on a polling schedule. A DispatcherTimer starts a
 * BackgroundWorker whenever it is idle. The worker takes a shared lock, skips the run unless a
 * stored timestamp shows enough time has passed, and opens two connections. It then fetches the
 * orders of the last 30 days and, for each one not yet stored, inserts the billing address, a
 * shipping address if it differs, the order header and its line items in one transaction. Problems
 * collect in LogMsg and are sent as a group message at the end of each run, or earlier once the
 * text grows too long.
 */
using Dapper;
using Npgsql;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using ShopifyConnector.ShopifyApi;
using brideTor.Models.Std;
using brideTor;
using ShopifyConnector.SCTools;
using ShopifyConnector.SCSettings;
using ShopifyConnector.ShopifyApi.Models.Order;

namespace ShopifyConnector.Worker
{
	internal class ImportBestellungen
	{
		/// <summary>
		/// Drives the polling; it is stopped when a system shutdown is detected, after which no
		/// further runs are started.
		/// </summary>
		readonly DispatcherTimer timerWorker = new DispatcherTimer();

		/// <summary>
		/// Backgroundworker für den Import im Hintergrund
		/// </summary>
		private BackgroundWorker Worker { get; set; } = new BackgroundWorker();

		/// <summary>
		/// Datenbankconnection für Hauptdatenbank.
		/// </summary>
		readonly NpgsqlConnection connectionMain = new NpgsqlConnection(DB.ConnectionString);

		/// <summary>
		/// Used for the lookups (existing order, matching, article, brand) outside the transaction,
		/// while connectionMain carries the transaction for all inserts; both are opened and closed
		/// once per run.
		/// </summary>
		readonly NpgsqlConnection connectionTools = new NpgsqlConnection(DB.ConnectionString);
		/// <summary>
		/// Collects problem texts of the current run, each followed by a blank line; cleared at the
		/// start of a run and after each successful send.
		/// </summary>
		private string LogMsg { get; set; }  = "";

		/// <summary>
		/// Built once with the settings values present when the object is created.
		/// </summary>
		readonly ApiClient apiClientMain = new ApiClient(Settings.ShopURL, Settings.ClientId, Settings.ClientSecret);

		/// <summary>
		/// Konstruktor
		/// </summary>
		public ImportBestellungen()
		{
			Option.SchreibeOption($"{Settings.ModulKennungOptionen}.BestellungenImport.Start", "0");

			// DispatcherTimer-Objekt für die Worker instanziieren
			timerWorker.Tick += DispatcherTimer_Tick;
			// The tick only polls; how often an import really happens is decided by
			// Settings.TimerImportBestellungen inside the worker.
			timerWorker.Interval = new TimeSpan(0, 0, 5);
			timerWorker.Start();

			// Background-Worker für den Import
			Worker.DoWork += Worker_DoWorkAsync;
		}


		/// <summary>
		/// Worker-DispatcherTimerTick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DispatcherTimer_Tick(object sender, EventArgs e)
		{
			// RunWorkerAsync throws InvalidOperationException on a busy BackgroundWorker, so a
			// tick during a running import does nothing.
			if (!Worker.IsBusy)
			{
				Worker.RunWorkerAsync();
			}
		}
		/// <summary>
		/// Importiert die neuen Bestellungen der letzten 30 Tage aus dem Shop.
		/// Diese Funktion ist nicht reentrant und muss mit einer Semaphore geschützt werden!
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Worker_DoWorkAsync(object sender, DoWorkEventArgs e)
		{
			//
			// Nur 1 Instanz zur gleichen Zeit zulassen. Wichtig wegen der damit möglichen Kontrolle der Häufigkeit der automatischen Aufrufe.
			//
			if (Monitor.TryEnter(Semaphore.WorkerImportBestellungen))
			{
				// The finally releases the monitor on every path, including the early returns;
				// other exceptions are logged and rethrown carrying only their message.
				try
				{
					// nur alle X Sekunden
					try
					{
						// Throttle, with times compared in UTC: with TimerImportBestellungen = 300
						// and a last import at 10:00:00, any run before 10:05:00 returns here. A
						// missing option falls back to a date far in the past, so the first run
						// proceeds. The timestamp is written before importing, so a failed import
						// still waits the full interval.
						if (DateTime.Parse(Option.LeseOption(Settings.ModulKennungOptionen + ".ImportBestellungen.LetzterImport", "1970-12-31 00:00:00")).AddSeconds(Settings.TimerImportBestellungen) > DateTime.UtcNow)
						{ return; }
						Option.SchreibeOption($"{Settings.ModulKennungOptionen}.ImportBestellungen.LetzterImport", DateTime.UtcNow.ToString());
					}
					catch (Exception ex)
					{
						SimpleLog.Error("Bestellungen: LetzterImport " + ex.Message);
						return;
					}

					SimpleLog.Info("Import Bestellungen: Worker_DoWorkAsync - anfang");
					
					SimpleLog.Info("Import Bestellungen: Worker_DoWorkAsync - init DB");
					// Its finally closes both connections and flushes the log, also after the
					// shutdown returns below.
					try
					{
						//
						// 1. DB-Verbindung aufbauen
						//
						connectionMain.Open();
						connectionTools.Open();

						// Stopping the timer prevents later ticks; the return still passes through
						// the finally blocks.
						if (Yanis42.TesteSystemAufShutdown())
						{
							timerWorker.Stop();
							return;
						}

						LogMsg = "";

						// Marktplatz aus Datenbank besorgen
						Marktplatz marktplatz = SCTools.Tools.ShopConnectorMarktplatz();

						//
						//	Tabellennamen-Auflösung für den Marktplatz setzen.
						//
						SimpleCRUD.SetTableNameResolver(new SCTools.SimpleCrudResolver(marktplatz.Id));

						SimpleLog.Info("Import Bestellungen: Hole Bestellungen der letzten 30 Tage vom Server");

						// The window uses local time; orders already stored are skipped, so
						// overlapping windows across runs do not create duplicates.
						foreach (OrderAttributes order in apiClientMain.OrderResource.GetAllAfterOrderDateTime(System.DateTime.Now.AddDays(-30)).orders)
						{
							// Checked between orders, so a shutdown never interrupts an order
							// whose transaction is open.
							if (Yanis42.TesteSystemAufShutdown())
							{
								timerWorker.Stop();
								return;
							}

							SimpleLog.Info($"Import Bestellungen: Suche Bestellung {order.name}");

							// existiert die Bestellung bereits in der yanis42-Datenbank?
							if (connectionTools.GetList<Bestellung>("where id_marktplatz = @idm and marktplatz_bestellnummer = @mpnr", new { idm = marktplatz.Id, mpnr = order.name }).FirstOrDefault() == null)
							{
								// Neu angelegt, also importieren
								SimpleLog.Info($"Import Bestellungen: Bestellung {order.name} ist neu.");

								// SQL-Transaktion aufbauen
								NpgsqlTransaction transaction = connectionMain.BeginTransaction();
								// Any exception for this order rolls back only this order; the
								// loop then goes on with the next order.
								try
								{
									SimpleLog.Info($"Import Bestellungen: Erhalte Transaktionsdaten für Bestellung {order.name}");
									// 1. Zahlung holen
									TransactionAttributes transaction_data = apiClientMain.OrderResource.GetTransactionsByOrderId(order.id).transactions.FirstOrDefault();
									// The internal order number joins the marketplace id and the
									// shop order number, e.g. id 3 and order_number 1005 give
									// "SW3-1005"; a missing shipping price set throws and rolls
									// this order back.
									SimpleLog.Info($"Import Bestellungen: Erstelle Header für Bestellung {order.name}");
									// 2. Hauptdaten erstellen
									Bestellung myBestellung = new Bestellung()
									{
										ImportKennung = Settings.ModulKennungOptionen,
										ImportId = order.id.ToString(),
										ImportStand = Convert.ToDateTime(order.created_at),

										IdMarktplatz = marktplatz.Id,
										Status_WWS = 0,
										MarktplatzIdKunde = order.customer?.id?.ToString(),
										MarktplatzKundennummer = null,
										MarktplatzBestelltAm = Convert.ToDateTime(order.created_at),
										MarktplatzBestellnummer = order.name,
										Yanis42Bestellnummer = "SW" + marktplatz.Id.ToString() + "-" + order.order_number.ToString(),
										Waehrung = order.currency,
										ZahlungKennung = order.payment_gateway_names.FirstOrDefault(),
										ZahlungText = transaction_data?.message,
										ZahlungZusatz = null,
										ZahlungTransaktionskennung = transaction_data?.id,
										Kommentar = null,
										Portokosten = Convert.ToDecimal(order.total_shipping_price_set.shop_money.amount),
										Versandart = ""
									};

									// Fields stay null when the order has no billing address;
									// Hausnummer is empty because address1 goes unchanged into
									// Strasse.
									SimpleLog.Info($"Import Bestellungen: Erstelle RechnungsAdresse für Bestellung {order.name}");
									// 3. Rechnungsadresse erstellen
									Adresse adresseRechnung = new Adresse()
									{
										Anrede = null,                 // null
										Vorname = order.billing_address?.first_name,
										Nachname = order.billing_address?.last_name,
										EMail = order.customer?.email,
										Telefon = order.billing_address?.phone,
										Firma = order.billing_address?.company,
										Zusatz = order.billing_address?.address2,
										Strasse = order.billing_address?.address1,
										Hausnummer = "",
										Plz = order.billing_address?.zip,
										Stadt = order.billing_address?.city,
										Land = order.billing_address?.country,
										LandIso3 = order.billing_address?.country_code
									};


									//
									// Nun die Adresse über Insert+Transaction in die Datenbank sichern.
									//
									adresseRechnung.Id = Convert.ToInt32(connectionMain.Insert(adresseRechnung, transaction));
									// The order header needs this id, so the addresses are
									// inserted before the order.
									myBestellung.IdRechnungsadresse = adresseRechnung.Id;


									// 4. Lieferadresse erstellen
									SimpleLog.Info($"Import Bestellungen: Erstelle LieferAdresse für Bestellung {order.name}");
									// Telefon is not set here and, like EMail, is not part of the
									// comparison below.
									Adresse adresseLieferung = new Adresse()
									{
										Anrede = null,                 // null
										Vorname = order.shipping_address?.first_name,
										Nachname = order.shipping_address?.last_name,
										EMail = order.customer?.email,
										Firma = order.shipping_address?.company,
										Zusatz = order.shipping_address?.address2,
										Strasse = order.shipping_address?.address1,
										Hausnummer = "",
										Plz = order.shipping_address?.zip,
										Stadt = order.shipping_address?.city,
										Land = order.shipping_address?.country,
										LandIso3 = order.shipping_address?.country_code
									};

									//
									// Testen und wenn die Lieferadresse abweicht, auch noch in die Datenbank schreiben (speichert etwas Platz)
									//
									if (
										adresseLieferung.Anrede != adresseRechnung.Anrede ||
										adresseLieferung.Vorname != adresseRechnung.Vorname ||
										adresseLieferung.Nachname != adresseRechnung.Nachname ||
										adresseLieferung.Firma != adresseRechnung.Firma ||
										adresseLieferung.Zusatz != adresseRechnung.Zusatz ||
										adresseLieferung.Strasse != adresseRechnung.Strasse ||
										adresseLieferung.Hausnummer != adresseRechnung.Hausnummer ||
										adresseLieferung.Plz != adresseRechnung.Plz ||
										adresseLieferung.Stadt != adresseRechnung.Stadt ||
										adresseLieferung.Land != adresseRechnung.Land ||
										adresseLieferung.LandIso3 != adresseRechnung.LandIso3
										)
									{
										// Inserted only when a compared field differs; otherwise
										// IdLieferadresse keeps its default and the order points
										// only to the billing address.
										adresseLieferung.Id = Convert.ToInt32(connectionMain.Insert(adresseLieferung, transaction));
										myBestellung.IdLieferadresse = adresseLieferung.Id;
									}

									//
									// Nun die Bestellung speichern
									//
									myBestellung.Id = Convert.ToInt32(connectionMain.Insert(myBestellung, transaction));


									// Nun die Bestellpositionen erstellen
									foreach (LineItem position in order.line_items)
									{
										// Positions are inserted after the order because each
										// needs myBestellung.Id.
										SimpleLog.Info($"Import Bestellungen: Bearbeite Artikel {position.name} für Bestellung {order.name}");

										// 5.1 Artikel suchen
										string productid = position.product_id;

										// Falls kein Artikel im Onlineshop hinterlegt ist, wie beispielsweise beim Versand, wo keine Artikel-ID befüllt ist, wird hier übersprungen
										if (productid == null)
										{
											// The order is still committed, without this position,
											// and the message goes into the mailed log.
											Log($"Zu dem Artikel {position.name} in der Bestellung {order.name} konnte im Shop keine Zuordnung gefunden werden. Bitte bearbeiten Sie diese Bestellung manuell.");
											continue;
										}
										// 5.2 zugehörige yanis42-Artikel-ID aus der Matching-Tabelle finden (Daher auch der wichtige Matching-Vorgang beim Import der Artikel)

										MarktplatzMatching matching = connectionTools.GetList<MarktplatzMatching>(@"where (id_marktplatz = @id_marktplatz) and (yanis42_typ = @y42_typ) and (marktplatz_id = @ida)", new { id_marktplatz = marktplatz.Id, ida = productid, y42_typ = "artikel" }).FirstOrDefault();

										// Looked up with type "artikel" for this marketplace; if
										// several rows match, the first one is used.
										if (matching == null)
										{
											Log($"Zum Marktplatz-Artikel {position.product_id} {position.name} konnte keine passende Zuordnung in unser yanis42-Systemgefunden werden. Dieser Artikel wird übergangen.");
											continue;
										}

										// 5.3 Artikel bei yanis42 finden
										Artikel artikel = connectionTools.Get<Artikel>(matching.Yanis42Id);

										// A matching row whose article no longer exists is skipped
										// the same way.
										if (artikel == null)
										{
											Log($"Zum Marktplatz-Artikel {position.product_id} {position.name} konnte keine passender Artikel in unserem yanis42-Systemgefunden werden. Dieser Artikel wird übergangen.");
											continue;
										}


										// 9. Bestellposition in yanis42 erstellen
										// 9.1 Marke holen
										SimpleLog.Info($"Import Bestellungen: Suche Marke für Artikel {position.name} für Bestellung {order.name}");
										Marke marke = connectionTools.Get<Marke>(artikel.MarkeId);
										string markennwort = "";
										// A missing brand leaves an empty brand name instead of
										// failing the order.
										if (marke != null) { markennwort = marke.Name; }


										// Quantity and price come from the shop line, number, name
										// and tax data from the stored article.
										Bestellposition artikel_position = new Bestellposition()
										{
											IdBestellung = myBestellung.Id,
											IdArtikel = artikel.Id,
											ArtikelImportKennung = artikel.ImportKennung,
											ArtikelImportId = artikel.ImportId,
											ArtikelMarke = markennwort,
											ArtikelNummer = artikel.Artikelnummer,
											ArtikelBezeichnung = artikel.Bezeichnung,
											Anzahl = position.quantity,
											Preis = Convert.ToDecimal(position.price),
											MwStId = artikel.SteuersatzKennung,
											MwSatz = artikel.Steuersatz,
											InWWSExportiertAm = null,
											InWWsVerarbeitet = 0
										};
										// The returned id is not needed, as nothing refers to the
										// position.
										connectionMain.Insert(artikel_position, transaction);
									}


									// Logs order.number, while the other messages use order.name.
									SimpleLog.Info($"Import Bestellungen: Schreibe Bestellung {order.number} in DB");
									// Committed after all positions, even if some were skipped
									// above.
									transaction.Commit();
								}
								catch (Exception ex)
								{
									// Undoes the addresses, order and positions of this order;
									// since no order row exists, the next run tries it again while
									// it is within the 30-day window.
									transaction.Rollback();
									// A failed send inside Log is already in SimpleLog and its text stays
									// in LogMsg, so the remaining orders are still imported in this run.
									try { Log(ex.Message); } catch (Exception) { }
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Failures outside the per-order block, such as opening a connection or
						// the API call, end the run for all remaining orders.
						Log(ex.Message);
					}
					finally
					{
						SimpleLog.Info("Import Bestellungen: Schließe Bestellungs-Import ab");

						//
						// XX. DB-Verbindung wieder schliessen
						//
						connectionMain.Close();
						// Closed before sending, so a failed send leaves no connection open.
						connectionTools.Close();

						// The log is sent after the connections close, even after an early return
						// or an exception, so a failed send leaves no connection open.
						SendeLogWennNotwendig();
					}
				}
				catch (Exception ex)
				{
					SimpleLog.Error("Bestellungen: Worker_DoWorkAsync " + ex.Message);
					// Only the message is passed on; the original stack trace is lost.
					throw new Exception(ex.Message);
				}
				finally
				{
					// Reached only when TryEnter succeeded, so the monitor is released exactly
					// once.
					Monitor.Exit(Semaphore.WorkerImportBestellungen);
				}
			}
		}

		/// <summary>
		/// Maps "mr" and "ms", in any letter case, to German salutations and anything else to an
		/// empty string; a null input throws, is logged and rethrown.
		/// </summary>
		private string Anrede(string swAnrede)
		{
			try
			{
				if (swAnrede.ToLower() == "mr") return "Herr";
				if (swAnrede.ToLower() == "ms") return "Frau";
				return "";
			}
			catch (Exception ex)
			{
				SimpleLog.Error("Bestellungen: Anrede " + ex.Message);
				throw new Exception(ex.Message);
			}
		}
		/// <summary>
		/// Fehler loggen, wird beim Beenden per Mail verschickt
		/// </summary>
		/// <param name="text"></param>
		private void Log(string text)
		{
			try
			{
				// Blank lines and carriage returns are removed only for this test; e.g. "\r\n  \n"
				// is ignored, while text that passes is stored unchanged.
				if (!string.IsNullOrWhiteSpace(Regex.Replace(text, @"^\s*$\n|\r", string.Empty, RegexOptions.Multiline).TrimEnd()))
				{
					lock (LogMsg)
					{
						LogMsg += text + "\n\n";
					}
					// Keeps only the latest entry and its UTC time, overwritten on each call.
					Option.SchreibeOption(Settings.ModulKennungOptionen + ".LetzterLog", "eintrag", text);
					Option.SchreibeOption(Settings.ModulKennungOptionen + ".LetzterLog", "zeit", DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss"));

					//
					// damit Speicher nicht volliuft einfach regelmäßig senden
					//
					if (LogMsg.Length > 10000)
					{
						// Past 10000 characters the buffer is sent mid-run; a failed send makes
						// Log throw.
						SendeLogWennNotwendig();
					}
				}
			}
			catch (Exception ex)
			{
				SimpleLog.Error("ImportBestellungen: Log " + ex.Message);
				throw new Exception(ex.Message);
			}
		}

		private void SendeLogWennNotwendig()
		{
			try
			{
				lock (LogMsg)
				{
					// LogMsg is cleared only after a successful send, so after a failure the text
					// waits for the next send.
					if (!string.IsNullOrWhiteSpace(LogMsg))
					{
						// Goes to the group configured in Settings.EmpfaengerBenachrichtigungen
						// with a fixed subject and a fixed introductory line.
						Nachricht.SendeNachrichtAnGruppe(null,
							"Connector für Shopify",
							Settings.EmpfaengerBenachrichtigungen,
							"Problem beim Import der Bestellungen aufgetreten",
							"Beim Versuch, die Bestellungen zu importieren, sind folgende Probleme aufgetreten:\n\n" + LogMsg,
							true);
						LogMsg = "";
					}
				}
			}
			catch (Exception ex)
			{
				SimpleLog.Error("ImportBestellungen: SendeLogWennNotwendig " + ex.Message);
				// Rethrown so the caller sees the failure; the catch around Log in the order loop
				// relies on this.
				throw new Exception(ex.Message);
			}
		}
	}
}
