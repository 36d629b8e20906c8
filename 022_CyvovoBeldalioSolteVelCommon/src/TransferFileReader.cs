/*
 * Parses the text of a transfer file line by line into an InternalDatabase, using a small state
 * machine in which each handler returns the handler for the next line. ParseLine collects header
 * records into fields until an XY or YX record, where AddLocationRow builds a location packet from
 * them and clears most of them. ParseExpectMeterings then attaches meterings and per-location
 * records to that packet until a line starting with -1 hands control back to ParseLine. Duplicate
 * depths are checked against the previous metering and reported through row errors as
 * showErrorMode allows. Soil type codes can be rewritten from an optional tab-separated dictionary
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	public class TransferFileReader
	{
		#region Public Stuff

		/// <summary>
		/// Returns delegate to the next function to be executed.
		/// </summary>
		/// <param name="s"> String containing specified line to be parsed. </param>
		public delegate DelegateDelegate DelegateDelegate(string s);
		public delegate void ParseProgressStepEventHandler();

		/// <summary>
		/// Form with progressbar will be updated whenever a new line is picked in the file.
		/// </summary>
		public event ParseProgressStepEventHandler ParseProgressStepEvent;

		/// <summary>
		/// Reads the text given to the constructor; it is consumed line by line by
		/// ParseGeneralRecurse, so the reader can parse its input only once.
		/// </summary>
		private StringReader r;
		private InternalDatabase idb;
		private string om_nimi;    		// project name
		private string ml_nimi;    		// project element
		private string or_nimi;    		// organization
		/// <summary>
		/// Public and never cleared in AddLocationRow, so the last KJ values stay in effect for
		/// every later location.
		/// </summary>
		public string kj_koordinaatisto;	// typically "epsg-sourceID"
		public string kj_korkeusjarj;		// typically "NN1954" or "NN2000"
		/// <summary>
		/// Seeded from the constructor's defaultTy and not cleared per location, so a TY value
		/// persists to following locations until another TY line replaces it.
		/// </summary>
		private string ty_nro;    		// field office number // 28.10.2010 int -> string
		private string ty_nimi;    		// contractor
		private string pk_nro;    		// document number
		private string pk_kairaaja;    	// contractor
		private string pk_tarkastaja;    	// administrator
		private string pk_kasittelija;    // administrator
		private string pk_digitoitu;    	// administrator
		private string pk_olosuhde;    	// administrator
		/// <summary>
		/// The TT fields are not reset in AddLocationRow; one TT line applies to every following
		/// location until the next TT line.
		/// </summary>
		private string ttDrillingType;    // type of drilling/sounding
		private string tt_luokka;    		// rock or soil
		private string tt_ptunnus;    	// sounding identifier
		private string tt_standardi;    	// standard number
		private string tt_nayttotin;    	// sample type
		/// <summary>
		/// Numeric header values start as NaN, and AddLocationRow resets them to NaN, which marks a
		/// value the file did not give for the current location.
		/// </summary>
		private double zp_ylataso = double.NaN;    	// top of pipe
		private double zp_mptaso = double.NaN;    		// measuring point
		private double zp_spylataso = double.NaN;    	// conn/flushwater
		private double zp_kaikantaso = double.NaN;    // wall
		private double zp_suodalataso = double.NaN;    // end of filter
		private string tp_ylarakenne;    // upper bgstructure
		private double tp_suodpit = double.NaN;    	// filter top height
		private string tp_suodmalli;    	// filter model
		private string tp_phalk;    		// pipe dia
		private string tp_paines;    		// pressure
		private string lp_mkohta;    		// measuring point
		private string lp_lisatieto;    	// addinfo
		private string lp_lukittu;    	// locked
		private string lp_lukomist;    	// lock info
		private string lp_asemtaka;    	// position additional info
		private string la_nro;    		// site number
		private string la_selitys;    	// site explanation // 28.10.2010 int -> string
		private string la_karjen_koko;    // hole size
		private string ln_linja;    		// line name
		private double ln_paalu = double.NaN;    		// station
		private double ln_etaisyys = double.NaN;    	// away is where
		private string gr_nimi;    		// grid name
		private string gr_paivays;    	// report date
		private string gr_ohjelmoija;    	// editor
		/// <summary>
		/// Coordinates are not reset after a location is added; each XY or YX line overwrites them.
		/// </summary>
		private double x;    		// X
		private double y;    		// Y
		private double z;    		// Z
		private DateTime date;    // date;
		private string xy_tunnus2;    		// id code
		private string kk_halkaisija;
		/// <summary>
		/// Filled from a header KK line, copied into the next sounding row by AddLocationRow, and
		/// reset to NaN afterwards.
		/// </summary>
		private double kk_suuntakulma = double.NaN;
		private double kk_pystykulma = double.NaN;
		private SoundingTypeSelector sts;
		/// <summary>
		/// The packet created by the most recent XY or YX line; every metering-mode record and the
		/// duplicate check work against it, and it is null until the first location is added.
		/// </summary>
		private IdbLocationRowPacket _lastAddedLocationRow;
		private System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.InvariantInfo;
		private IdbLocationRowPacket lastAddedLocationRow
		{
			get { return _lastAddedLocationRow; }
			set { _lastAddedLocationRow = value; }
		}

		/// <summary>
		/// Date used when an XY or YX line gives none; AddLocationRow restores date to it after
		/// each location.
		/// </summary>
		private DateTime defaultDate;

		/// <summary>
		/// Text lines gathered from GL, AT and TX header records; they are passed to the next
		/// location and then cleared.
		/// </summary>
		private List<string> gl_tekstirivit = new List<string>();
		private List<string> at_tekstirivit = new List<string>();
		private List<string> tx_tekstirivit = new List<string>();
		/// <summary>
		/// Running sample number for "no" and "ne" inspections, reset to 1 by each TT header line
		/// and used when a metering has no sample identifier.
		/// </summary>
		int NextSampleIdentifier = 1;

		public ShowErrorMode showErrorMode;
		/// <summary>
		/// When true, AddLocationRow swaps the TT identifier and the XY/YX second identifier, so
		/// the XY/YX value becomes the primary one.
		/// </summary>
		public bool UsePtunnus2AsPrimary = false;
		/// <summary>
		/// When true, the duplicate-depth check in ParseExpectMeterings is skipped and every
		/// metering is added.
		/// </summary>
		public bool AllowDuplicateDepths = false;
		/// <summary>
		/// Set once the soil type dictionary is found empty, so ConvertSoilType_special stops
		/// trying to read the file again.
		/// </summary>
		private bool noSoilDictionary = false;
		/// <summary>
		/// True after a metering is rejected as a duplicate; detail records such as LB, RK, VH, KK,
		/// EM, GL, TX, AT, HM and HT are then ignored until a metering is accepted or a new
		/// location starts, so they are not attached to the previous metering.
		/// </summary>
		private bool waitForNextMetering = false;

		/// <summary>
		/// The integer values match those accepted by GetShowErrorMode.
		/// </summary>
		public enum ShowErrorMode : int
		{
			None = 0,
			DuplicateDepths = 1,
			DuplicateDepthsWithSoilType = 2
		}

		/// <summary>
		/// Maps a soil type code to its replacement; it is filled from the dictionary file the
		/// first time a conversion is needed.
		/// </summary>
		Dictionary<string, string> soilTypeConversions = new Dictionary<string, string>();

		/// <summary>
		/// Constructor for Transfer File
		/// </summary>
		/// <param name="s">Transfer file full path</param>
		/// <param name="defaultDate">Default date from filename, eg 9910 -> 30.10.1999</param>
		/// <param name="defaultTy">Default TY number from filename</param>
		/// <param name="showErrorMode">Showerrormode. 0 = none, 1 = duplicate depths, 2 = duplicate depths with soil type</param>
		/// <param name="sts">SoundingTypeSelector</param>
		public TransferFileReader(string s, DateTime defaultDate, string defaultTy, decimal showErrorMode, SoundingTypeSelector sts, string targetProject)
		{
			r = new StringReader(s);
			this.defaultDate = defaultDate;
			date = defaultDate;
			ty_nro = defaultTy;
			this.showErrorMode = TransferFileReader.GetShowErrorMode((Convert.ToInt32(showErrorMode)));
			this.sts = sts;
			idb = new InternalDatabase(sts);
		}

		/// <summary>
		/// Starts reading the file recursively, one line per recursion. Creates curresponding
		/// datarows and tables of InternalDatabase to mirror the data in the file.
		/// </summary>
		/// <returns>InternalDatabase</returns>
		public InternalDatabase ReadEverything()
		{
			// Parsing starts in header mode; the database is returned only after the whole input
			// has been read.
			ParseGeneralRecurse(new DelegateDelegate(ParseLine));
			return idb;
		}

		/// <summary>
		/// Recursive parse function. Run ReadEverything
		/// to parse the whole file.
		/// </summary>
		public void ParseGeneralRecurse(DelegateDelegate dd)
		{
			TransferFileChecker.TraceDebugLine("Entering reader...");
			string line;

			DelegateDelegate d = dd;

			// Despite its name this is a loop, not recursion: d holds the current handler, and
			// each call returns the handler for the next line.
			while ((line = r.ReadLine()) != null)
			{
				if (ParseProgressStepEvent != null) ParseProgressStepEvent();
				try
				{
					TransferFileChecker.TraceDebugLine("line: '" + line + "'");

					// Runs of whitespace are collapsed first, so the handlers' Split(null) gives
					// one token per field without empty entries.
					line = TransferFileChecker.RemoveMultipleWhitespaces(line);
					// Parse a line and assign the next delegate to be called based on the
					// content of the curresponding string line.
					// Example: ParseLineXY returns function pointer ParseLine
					d = d(line);
				}
				catch (TransferFileReaderException np)
				{
					// Reader exceptions already carry their message, so they pass through
					// unchanged.
					throw np;
				}
				catch (Exception e)
				{
					// Any other exception is wrapped in a TransferFileReaderException whose text
					// holds the failing line and, when a location exists, its inspection type and
					// coordinates.
					string errorText = "Virhe käsitellessä siirtotiedoston riviä:\n\n" + line;
					if (lastAddedLocationRow != null)
					{
						// Failures while building the extra detail are swallowed, so the wrapping
						// exception below is still thrown with whatever text was built.
						try
						{
							errorText += "\n";
							errorText += "\n";
							errorText += "Viimeisin lisätty tutkimus:\n";

							if (sts.Labels.ContainsKey(lastAddedLocationRow.InspectionType))
								errorText += "Tutkimuslaji: " + sts.Labels[lastAddedLocationRow.InspectionType] + "\n";
							else
								errorText += "Tutkimuslaji: " + lastAddedLocationRow.InspectionType + "\n";

							errorText += "X: " + lastAddedLocationRow.LocationRow.XKOORD.ToString() + "\n";
							errorText += "Y: " + lastAddedLocationRow.LocationRow.YKOORD.ToString() + "\n";
							errorText += "Z: " + lastAddedLocationRow.LocationRow.ZKOORD.ToString() + "\n";
							errorText += "(Tarkempi tieto virheestä " + e.Message + ")";
						}
						catch
						{
						}
					}
					throw new TransferFileReaderException(errorText);
				}

			}
		}

		/// <summary>
		/// Parses general data of the file.
		/// </summary>
		/// <param name="line"> String containing specified line to be parsed. </param>
		/// <returns> Delegate to the next function to be executed. </returns>
		public DelegateDelegate ParseLine(string line)
		{
			// arr keeps tokens as written; arrNd is the same tokens with numbers converted to the
			// regional decimal separator, and it is used for fields stored as numbers.
			string[] arr = line.Split(null);
			string[] arrNd = TransferFileChecker.ConvertNumbersToRegionalDecimalSeparator(line.Split(null));
			// A line with fewer than two tokens, including an empty line, carries no value and is
			// skipped in header mode.
			if (arr.Length < 2) return ParseLine;
			string first = arr[0];
			if (first == "KJ") // kj-koordinaatisto
			{
				idb.SetTabValue(1, ref arr, ref kj_koordinaatisto);
				idb.SetTabValue(2, ref arr, ref kj_korkeusjarj);
				return ParseLine;
			}
			else if (first == "OM") // ti-kansio
			{
				idb.SetTabValue(1, ref arr, ref om_nimi);
				return ParseLine;
			}
			else if (first == "ML") // ti-ele
			{
				idb.SetTabValue(1, ref arr, ref ml_nimi);
				return ParseLine;
			}
			else if (first == "OR") // org
			{
				idb.SetTabValue(1, ref arr, ref or_nimi);
				return ParseLine;
			}
			else if (first == "TY") // ty-numero
			{
				arr = line.Split(null);
					idb.SetTabValue(1, ref arr, ref ty_nro); 
					idb.SetTabValue(2, ref arr, ref ty_nimi);
				return ParseLine;
			}
			else if (first == "PK") // pk
			{
				idb.SetTabValue(1, ref arrNd, ref pk_nro);
				idb.SetTabValue(2, ref arr, ref pk_kairaaja);
				idb.SetTabValue(3, ref arr, ref pk_tarkastaja);
				idb.SetTabValue(4, ref arr, ref pk_kasittelija);
				idb.SetTabValue(5, ref arr, ref pk_digitoitu);
				idb.SetTabValue(6, ref arr, ref pk_olosuhde);
				return ParseLine;
			}
			else if (first == "LA") // la
			{
				idb.SetTabValue(1, ref arrNd, ref la_nro);
				idb.SetTabValue(2, ref arr, ref la_selitys);
				idb.SetTabValue(3, ref arr, ref la_karjen_koko);
				return ParseLine;
			}
			else if (first == "TT") // tt
			{
				// A new TT record restarts sample numbering at 1 for "no" and "ne" meterings.
				NextSampleIdentifier = 1;

				idb.SetTabValue(1, ref arr, ref ttDrillingType);
				idb.SetTabValue(2, ref arrNd, ref tt_luokka);
				idb.SetTabValue(3, ref arr, ref tt_ptunnus);
				idb.SetTabValue(4, ref arr, ref tt_standardi);
				idb.SetTabValue(5, ref arr, ref tt_nayttotin);
				return ParseLine;
			}
			else if (first == "ZP") // zp
			{
				idb.SetTabValue(1, ref arrNd, ref zp_ylataso);
				idb.SetTabValue(2, ref arrNd, ref zp_mptaso);
				idb.SetTabValue(3, ref arrNd, ref zp_spylataso);
				idb.SetTabValue(4, ref arrNd, ref zp_kaikantaso);
				// ZP, TP and LP fall out of the chain to the final return, which also stays in
				// header mode.
				idb.SetTabValue(5, ref arrNd, ref zp_suodalataso);
			}
			else if (first == "TP") // tp
			{
				idb.SetTabValue(1, ref arr, ref tp_ylarakenne);
				idb.SetTabValue(2, ref arrNd, ref tp_suodpit);
				idb.SetTabValue(3, ref arr, ref tp_suodmalli);
				idb.SetTabValue(4, ref arr, ref tp_phalk);
				idb.SetTabValue(5, ref arr, ref tp_paines);
			}
			else if (first == "LP") // lp
			{
				idb.SetTabValue(1, ref arr, ref lp_mkohta);
				idb.SetTabValue(2, ref arr, ref lp_lisatieto);
				idb.SetTabValue(3, ref arr, ref lp_lukittu);
				idb.SetTabValue(4, ref arr, ref lp_lukomist);
				idb.SetTabValue(5, ref arr, ref lp_asemtaka);
			}
			else if (first == "KK") // kk
			{
				idb.SetTabValue(1, ref arrNd, ref kk_pystykulma);
				idb.SetTabValue(2, ref arrNd, ref kk_suuntakulma);
				idb.SetTabValue(3, ref arrNd, ref kk_halkaisija);

				// For the IM10 transfer version both angles are scaled by 0.9 after reading; for
				// example, 100 becomes 90.
				if (sts.InfraTransferMap.CurrentInfraVersion == TransferFileDataLink.InfraVersion.IM10)
				{
					kk_pystykulma *= 0.9;
					kk_suuntakulma *= 0.9;
				}
				return ParseLine;
			}
			else if (first == "GR") // gr
			{
				idb.SetTabValue(1, ref arr, ref gr_nimi);
				idb.SetTabValue(2, ref arr, ref gr_paivays);
				idb.SetTabValue(3, ref arr, ref gr_ohjelmoija);
				return ParseLine;
			}
			else if (first == "GL") // general
			{
				// GL, AT and TX collect the text from the second token onward into their lists,
				// which build up until the next location consumes them.
				idb.SetTabValueBeginningFrom(1, ref arr, ref this.gl_tekstirivit);
				return ParseLine;
			}
			else if (first == "AT") // annotation
			{
				idb.SetTabValueBeginningFrom(1, ref arr, ref this.at_tekstirivit);
				return ParseLine;
			}
			else if (first == "TX") // teksti
			{
				idb.SetTabValueBeginningFrom(1, ref arr, ref this.tx_tekstirivit);
				return ParseLine;
			}
			else if (first == "LN") // ln
			{
				idb.SetTabValue(1, ref arr, ref ln_linja);
				idb.SetTabValue(2, ref arrNd, ref ln_paalu);
				idb.SetTabValue(3, ref arrNd, ref ln_etaisyys);
				return ParseLine;
			}
			else if (first == "XY") // kohteen koordinaatit
			{
				// The fourth and fifth fields give the location date and second identifier; if
				// absent, date keeps the default that AddLocationRow restored.
				idb.SetTabValue(1, ref arrNd, ref x);
				idb.SetTabValue(2, ref arrNd, ref y);
				idb.SetTabValue(3, ref arrNd, ref z);
				idb.SetTabValue(4, ref arr, ref date);
				idb.SetTabValue(5, ref arr, ref xy_tunnus2);
				// Location koordinaatit ovat tiedossa, luodaan siis uusi tutkimusrivi
				// Each time a new location is added, alla olevat mittaustiedot liittyvät tähän uuteen Location
				AddLocationRow();
				return ParseExpectMeterings;
			}
			else if (first == "YX") // kohteen koordinaatit
			{
				// Same as XY except that the first two values are read in Y, X order.
				idb.SetTabValue(1, ref arrNd, ref y);
				idb.SetTabValue(2, ref arrNd, ref x);
				idb.SetTabValue(3, ref arrNd, ref z);
				idb.SetTabValue(4, ref arr, ref date);
				idb.SetTabValue(5, ref arr, ref xy_tunnus2);
				// Location koordinaatit ovat tiedossa, luodaan siis uusi tutkimusrivi
				// Each time a new location is added, alla olevat mittaustiedot liittyvät tähän uuteen Location
				AddLocationRow();
				return ParseExpectMeterings;
			}

			return ParseLine;
		}



		bool CheckAlStartType(ref string s)
		{
			// An empty code counts as valid; otherwise the code must match a CODE in the
			// SO_COLS_DATA rows whose SO_COLUMN is SO_INITIALBORING.
			if (s.Equals(""))
				return true;
			foreach (DataRow R in sts.DataSet.Tables["SO_COLS_DATA"].Select("SO_COLUMN = 'SO_INITIALBORING'"))
			{
				if (R["CODE"].ToString().Equals(s))
					return true;
			}
			return false;
		}

		// Parsii mittaustiedot
		/// <summary>
		/// Parses measuring data, such as metering report lines.
		/// </summary>
		/// <param name="line"> String containing specified line to be parsed. </param>
		/// <returns> Delegate to the next function to be executed. </returns>
		public DelegateDelegate ParseExpectMeterings(string line)
		{
			try
			{
				// 2020-12-21
				ConvertSoilType_special(ref line);

				string[] arr = line.Split(null);

				if (arr.Length < 1)
				{ return ParseLine; }

				string first = arr[0];

				// In metering mode, records write straight into the current location's rows
				// instead of header fields; most branches assume lastAddedLocationRow is set, and
				// any failure is wrapped by the catch below.
				if (first == "LN") // ln
				{
					if (lastAddedLocationRow != null && lastAddedLocationRow.AllCommonRow != null)
						if (arr[1] != "-1")
						{
							lastAddedLocationRow.AllCommonRow.LN_LINJA = idb.SetTabValueForField(1, ref arr);
							if (TransferFileChecker.IsNumeric(arr[2]))
								lastAddedLocationRow.AllCommonRow.LN_PAALU = idb.SetTabValueForFieldDecimal(2, ref arr);
							if (TransferFileChecker.IsNumeric(arr[3]))
								lastAddedLocationRow.AllCommonRow.LN_ETAISYYS = idb.SetTabValueForFieldDecimal(3, ref arr);
						}
					return ParseExpectMeterings;
				}
				else if (first == "OM") // ti-kansio ==> mk-kohde
				{
					lastAddedLocationRow.AllCommonRow.OM_NIMI = idb.SetTabValueForField(1, ref arr);
					return ParseExpectMeterings;
				}
				else if (first == "ML") // ti-ele ==> mk-kohde
				{
					lastAddedLocationRow.AllCommonRow.ML_NIMI = idb.SetTabValueForField(1, ref arr);
					return ParseExpectMeterings;
				}
				else if (first == "OR") // org ==> mk-kohde
				{
					lastAddedLocationRow.AllCommonRow.OR_NIMI = idb.SetTabValueForField(1, ref arr);
					return ParseExpectMeterings;
				}
				else if (first == "TY") // ty-numero
				{
					// ty ==> sounding
					if ((lastAddedLocationRow.SoundingRow != null) && (lastAddedLocationRow.SoundingRow.Table.Columns.Contains("LAHDETYO")))
						lastAddedLocationRow.SoundingRow["LAHDETYO"] = idb.SetTabValueForField(1, ref arr);
					else
						idb.SetTabValue(1, ref arr, ref this.ty_nro);

					if (arr.Length > 2 && arr[2] != "-")
						lastAddedLocationRow.AllCommonRow.TY_NIMI = idb.SetTabValueForField(2, ref arr);
					return ParseExpectMeterings;
				}
				else if (first == "PK") // ==> location
				{
					lastAddedLocationRow.AllCommonRow.PK_NRO = NpConverter.StringToDecimal(arr[1]);
					if (arr.Length > 2 && arr[2] != "-")
						lastAddedLocationRow.AllCommonRow.PK_KAIRAAJA = arr[2];
					if (arr.Length > 3 && arr[3] != "-")
						lastAddedLocationRow.AllCommonRow.PK_TARKASTAJA = arr[3];
					if (arr.Length > 4 && arr[4] != "-")
						lastAddedLocationRow.AllCommonRow.PK_KASITTELIJA = arr[4];
					if (arr.Length > 5 && arr[5] != "-")
						lastAddedLocationRow.AllCommonRow.PK_DIGITOITU = arr[5];
					if (arr.Length > 6 && arr[6] != "-")
						lastAddedLocationRow.AllCommonRow.PK_OLOSUHDE = arr[6];
					return ParseExpectMeterings;
				}
				else if (first == "LA") // ==> location
				{
					lastAddedLocationRow.AllCommonRow.LA_NRO = NpConverter.StringToDecimal(arr[1]);
					if (arr.Length > 2 && arr[2] != "-")
						lastAddedLocationRow.AllCommonRow.LA_SELITYS = arr[2];
					if (arr.Length > 3 && arr[3] != "-")
						lastAddedLocationRow.AllCommonRow.LA_KARJEN_KOKO = arr[3];
					return ParseExpectMeterings;
				}
				else if (first == "GR") // ==> location
				{
					lastAddedLocationRow.AllCommonRow.GR_NIMI = arr[1];
					if (arr.Length > 2 && arr[2] != "-")
					{
						DateTime dateValue = new DateTime();
						idb.SetTabValue(2, ref arr, ref dateValue);
						lastAddedLocationRow.AllCommonRow.GR_PAIVAYS = dateValue;
					}
					if (arr.Length > 3 && arr[3] != "-")
						lastAddedLocationRow.AllCommonRow.GR_OHJELMOIJA = arr[3];
					return ParseExpectMeterings;
				}
				else if (first == "AL")
				{
					// An AL record whose depth is zero within 1e-07, or that has no depth, is
					// ignored entirely, including its method and soil type.
					if (arr.Length > 1 && !NpConverter.Eq(NpConverter.StringToDouble(arr[1], true), 0d, 1e-07))
					{
						lastAddedLocationRow.AllCommonRow.AL_SYVYYS = NpConverter.StringToDecimal(arr[1]);
						if (arr.Length > 2 && arr[2] != "-")
						{
							lastAddedLocationRow.AllCommonRow.AL_TAPA = arr[2];
						}
						if (arr.Length > 3 && arr[3] != "-")
						{
							// For IM10 the soil code always goes to AL_MAALAJI; otherwise the
							// location's soil type class picks AL_MAALAJI or AL_ISOML, and any
							// other class drops the code.
							if (sts.InfraTransferMap.CurrentInfraVersion == TransferFileDataLink.InfraVersion.IM10)
							{
								lastAddedLocationRow.AllCommonRow.AL_MAALAJI = arr[3];
							}
							else
							{
								if (lastAddedLocationRow.SoilTypeClass == SoilTypeHandler.SoilTypeClass.LocalSoilType)
									lastAddedLocationRow.AllCommonRow.AL_MAALAJI = arr[3];
								if (lastAddedLocationRow.SoilTypeClass == SoilTypeHandler.SoilTypeClass.Iso)
									lastAddedLocationRow.AllCommonRow.AL_ISOML = arr[3];
							}
						}
					}

					return ParseExpectMeterings;
				}
				else if (first == "ZP")
				{
					// A "-" token marks a field left unchanged; the ZP, TP and LP branches do not
					// return, so they fall through to the checks below and end in metering mode.
					if ((arr.Length > 1) && (arr[1] != "-"))
					{ lastAddedLocationRow.AllCommonRow.ZP_YLATASO = NpConverter.StringToDecimal(arr[1]); }
					if ((arr.Length > 2) && (arr[2] != "-"))
					{ lastAddedLocationRow.AllCommonRow.ZP_MPTASO = NpConverter.StringToDecimal(arr[2]); }
					if ((arr.Length > 3) && (arr[3] != "-"))
					{ lastAddedLocationRow.AllCommonRow.ZP_SPYLATASO = NpConverter.StringToDecimal(arr[3]); }
					if ((arr.Length > 4) && (arr[4] != "-"))
					{ lastAddedLocationRow.AllCommonRow.ZP_KAIKANTASO = NpConverter.StringToDecimal(arr[4]); }
					if ((arr.Length > 5) && (arr[5] != "-"))
					{ lastAddedLocationRow.AllCommonRow.ZP_SUODALATASO = NpConverter.StringToDecimal(arr[5]); }
				}
				else if (first == "TP")
				{
					lastAddedLocationRow.AllCommonRow.TP_YLARAKENNE = idb.SetTabValueForField(1, ref arr);
					if (arr.Length > 2 && arr[2] != "-")
					{
						lastAddedLocationRow.AllCommonRow.TP_SUODPIT = NpConverter.StringToDecimal(arr[2]);
					}
					lastAddedLocationRow.AllCommonRow.TP_SUODMALLI = idb.SetTabValueForField(3, ref arr);
					lastAddedLocationRow.AllCommonRow.TP_PHALK = idb.SetTabValueForField(4, ref arr);
					lastAddedLocationRow.AllCommonRow.TP_PAINES = idb.SetTabValueForField(5, ref arr);
				}
				else if (first == "LP")
				{
					lastAddedLocationRow.AllCommonRow.LP_MKOHTA = idb.SetTabValueForField(1, ref arr);
					lastAddedLocationRow.AllCommonRow.LP_LISATIETO = idb.SetTabValueForField(2, ref arr);
					lastAddedLocationRow.AllCommonRow.LP_LUKITTU = idb.SetTabValueForField(3, ref arr);
					lastAddedLocationRow.AllCommonRow.LP_LUKOMIST = idb.SetTabValueForField(4, ref arr);
					lastAddedLocationRow.AllCommonRow.LP_ASEMTAKA = idb.SetTabValueForField(5, ref arr);
				}
				// These records attach to the last accepted metering or to the location, so they
				// are skipped while a rejected duplicate is pending.
				if (!waitForNextMetering)
				{
					// For compatibility
					if (first == "LB")
					{
						AddLbRow(arr[1], arr[2]);
					}
					if (first == "RK")
					{
						AddRkRow(arr[1], arr[2]);
					}
					if (first == "VH")
					{
						if (lastAddedLocationRow != null && lastAddedLocationRow.SoundingRow != null && lastAddedLocationRow.LastMeasurementRow != null)
						{
							if (lastAddedLocationRow.LastMeasurementRow.Table.Columns.Contains("SYVYYS"))
							{
								// The groundwater level is the location's Z minus the last
								// metering's depth, for example Z 100.0 with depth 2.5 gives 97.5;
								// if the table also has TASO, that value overwrites the computed
								// one.
								lastAddedLocationRow.SoundingRow["POHJAVPINTA"] = lastAddedLocationRow.LocationRow.ZKOORD - Convert.ToDecimal(lastAddedLocationRow.LastMeasurementRow["SYVYYS"]);
							}
							if (lastAddedLocationRow.LastMeasurementRow.Table.Columns.Contains("TASO"))
							{
								lastAddedLocationRow.SoundingRow["POHJAVPINTA"] = lastAddedLocationRow.LastMeasurementRow["TASO"];
							}
						}
					}
					if (first == "KK")
					{
						if (lastAddedLocationRow != null && lastAddedLocationRow.SoundingRow != null)
						{
							// Each value is written only when its column exists and its token is
							// numeric; column 1 goes to SUUNTAKULMA and column 2 to PYSTYKULMA.
							if (lastAddedLocationRow.SoundingRow.Table.Columns.Contains("SUUNTAKULMA"))
							{
								if (arr.Length > 1 && TransferFileChecker.IsNumeric(arr[1]))
									lastAddedLocationRow.SoundingRow["SUUNTAKULMA"] = NpConverter.StringToDecimal(arr[1]);
							}
							if (lastAddedLocationRow.SoundingRow.Table.Columns.Contains("PYSTYKULMA"))
							{
								if (arr.Length > 2 && TransferFileChecker.IsNumeric(arr[2]))
									lastAddedLocationRow.SoundingRow["PYSTYKULMA"] = NpConverter.StringToDecimal(arr[2]);
							}
							if (lastAddedLocationRow.SoundingRow.Table.Columns.Contains("HALKAISIJA"))
							{
								if (arr.Length > 3 && TransferFileChecker.IsNumeric(arr[3]))
									lastAddedLocationRow.SoundingRow["HALKAISIJA"] = NpConverter.StringToDecimal(arr[3]);
							}

						}
					}
					if (first == "EM")
					{
						if (lastAddedLocationRow != null && lastAddedLocationRow.SoundingRow != null && lastAddedLocationRow.LastMeasurementRow != null)
							if (lastAddedLocationRow.LastMeasurementRow.Table.Columns.Contains("MAALAJI"))
							{
								if (arr.Length > 1)
									lastAddedLocationRow.LastMeasurementRow["MAALAJI"] = arr[1];
							}
					}
					if (first == "GL" || first == "TX" || first == "AT")
					{
						AddSoAllCommon2Row(first, arr);
					}
					if (first == "HM")
					{
						// HM and HT store the text from the second token onward on the last
						// metering, but only when the line has text after its code.
						string txt = "";
						idb.SetTabValueBeginningFrom(1, ref arr, ref txt);
						if (lastAddedLocationRow.LastMeasurementRow != null && arr.Length > 1)
							lastAddedLocationRow.LastMeasurementRow["KOMMENTTI"] = txt;
					}
					if (first == "HT")
					{
						string txt = "";
						idb.SetTabValueBeginningFrom(1, ref arr, ref txt);
						if (lastAddedLocationRow.LastMeasurementRow != null && arr.Length > 1)
							lastAddedLocationRow.LastMeasurementRow["HT"] = txt;
					}
				}
				// A -1 line ends the current sounding: its second token is mapped to an end type,
				// and control returns to header mode.
				if (first == "-1")
				{
					string key = arr[1];
					string paattymistapa = sts.GetEndTypeInt(key);
					lastAddedLocationRow.SoundingRow["PAATTYMISTAPA"] = paattymistapa;

					// Special requirement for PO soundings
					if (ttDrillingType == "PO")
					{
						// For PO soundings, end type "5" is stored as "6".
						if (paattymistapa == "5")
							lastAddedLocationRow.SoundingRow["PAATTYMISTAPA"] = "6";
					}

					// A JA end type keeps this location as the open combination row, so the
					// database can link it to the next one; any other end type clears it.
					if (key == "JA")
					{
						this.idb.OpenCombiPreviousRow = this.lastAddedLocationRow;
					}
					else
					{
						this.idb.OpenCombiPreviousRow = null;
					}
					return ParseLine;
				}
				else if (TransferFileChecker.IsNumeric(first))
				{
					List<string> lstArr = new List<string>();
					for (int n = 0; n < arr.Length; n++)
						lstArr.Add(arr[n]);

					// Read numeric dept of the rows starting with numeric value.
					double metDepth = NpConverter.StringToDouble(first, true);
					double metDepth2 = double.NaN;

					// For "no" and "ne" inspections a missing, "-" or "_" sample identifier is
					// replaced by the running counter; for example "1.0 -" then "2.0" become
					// sample 1 and sample 2.
					if (lastAddedLocationRow.InspectionType == "no" || lastAddedLocationRow.InspectionType == "ne")
					{
						while (lstArr.Count < 2)
							lstArr.Add("");
						if (lstArr[1] == "" || lstArr[1] == "-" || lstArr[1] == "_")
						{
							lstArr[1] = NextSampleIdentifier.ToString();
							NextSampleIdentifier++;
						}
					}

					// The row is parsed before the duplicate check so that its second depth can be
					// compared, but it is added to the database only after the check passes.
					DataRow drNewMetering = idb.ParseMeasurementRow(lastAddedLocationRow, lstArr.ToArray());

					if (drNewMetering != null && drNewMetering.Table.Columns.Contains("SYVYYS2") && drNewMetering["SYVYYS2"] != System.DBNull.Value)
						metDepth2 = NpConverter.StringToDouble(drNewMetering["SYVYYS2"].ToString(), true);

					bool testDep = false;
					// "ke" and "hv" inspections are exempt from the duplicate-depth check.
					if (lastAddedLocationRow != null && (lastAddedLocationRow.InspectionType == "ke" || lastAddedLocationRow.InspectionType == "hv"))
						testDep = true;

					// A rejected duplicate is recorded as a row error on the previous metering and
					// the location, and following detail records are suppressed through
					// waitForNextMetering.
					if (!AllowDuplicateDepths && !testDep && IsDuplicateMeteringDepth(metDepth, metDepth2))
					{
						this.AddRowErrorForDuplicates(this.lastAddedLocationRow.LastMeasurementRow, this.lastAddedLocationRow, line, lstArr);
						this.waitForNextMetering = true;
						return ParseExpectMeterings; // Skip this metering
					}

					// For IM10, a metering whose depth text equals the AL depth text passes its
					// soil type up to AL_MAALAJI; the comparison is by string form, not by numeric
					// value.
					if (sts.InfraTransferMap.CurrentInfraVersion == TransferFileDataLink.InfraVersion.IM10)
					{
						if (drNewMetering.Table.Columns.Contains("SYVYYS") && drNewMetering.Table.Columns.Contains("MAALAJI"))
						{
							if (!lastAddedLocationRow.AllCommonRow.IsAL_SYVYYSNull())
							{
								if (drNewMetering["SYVYYS"].ToString() == lastAddedLocationRow.AllCommonRow.AL_SYVYYS.ToString())
								{
									lastAddedLocationRow.AllCommonRow.AL_MAALAJI = drNewMetering["MAALAJI"].ToString();
								}
							}
						}
					}

					if (drNewMetering.Table.Columns.Contains("MAALAJI"))
					{
						string maalaji = drNewMetering["MAALAJI"].ToString();
						// Codes shorter than two characters are stored without dictionary
						// conversion.
						if (maalaji.Length > 1)
						{
							ConvertSoilType(lastAddedLocationRow.InspectionType, ref maalaji);
							drNewMetering["MAALAJI"] = maalaji;
						}
					}
					idb.AddMeasurementRow(lastAddedLocationRow, drNewMetering);
					// An accepted metering ends any pending duplicate, so detail records are
					// attached again.
					this.waitForNextMetering = false;
				}

			}
			catch (Exception e)
			{
				// The line is added to the message here; ParseGeneralRecurse wraps this again as a
				// TransferFileReaderException.
				throw new Exception("In line: " + line + "\n" + e.ToString());
			}

			return ParseExpectMeterings;
		}

		private bool ConvertSoilType(string inspectiontype, ref string maalaji)
		{
			// Only the upper-cased inspection types listed below are converted; others, such as
			// "hv", keep their code. The return value is false only when no dictionary could be
			// loaded.
			inspectiontype = inspectiontype.ToUpper();
			// While the dictionary stays empty, each call tries the file again.
			if (soilTypeConversions.Count < 1)
				ReadSoilTypeFile();
			if (soilTypeConversions.Count < 1)
				return false;

			if (true == inspectiontype.Equals("PI") ||
				true == inspectiontype.Equals("PT") ||
				true == inspectiontype.Equals("TR") ||
				true == inspectiontype.Equals("KO") ||
				true == inspectiontype.Equals("AL") ||
				true == inspectiontype.Equals("HE") ||
				true == inspectiontype.Equals("DP") ||
				true == inspectiontype.Equals("PO") ||
				true == inspectiontype.Equals("PA") ||
				true == inspectiontype.Equals("WST") ||
				true == inspectiontype.Equals("LY") ||
				true == inspectiontype.Equals("HK") ||
				true == inspectiontype.Equals("DP") ||
				true == inspectiontype.Equals("PR") ||
				true == inspectiontype.Equals("NO") ||
				true == inspectiontype.Equals("NE") ||
				true == inspectiontype.Equals("AL") ||
				true == inspectiontype.Equals("CP") ||
				true == inspectiontype.Equals("CPT") ||
				true == inspectiontype.Equals("HP"))
			{
				// hv Ei ole numeerisia maalajikoodeja, ei tehdä muuntoa?
				if (true == soilTypeConversions.ContainsKey(maalaji))
					maalaji = soilTypeConversions[maalaji];
			}

			return true;
		}

		private bool ConvertSoilType_special(ref string line)
		{
			if (noSoilDictionary)
				return false;
			if (soilTypeConversions.Count < 1)
				ReadSoilTypeFile();
			if (soilTypeConversions.Count < 1)
			{
				noSoilDictionary = true;
				return false;
			}

			// Prefixes: AL, EM
			if (line.StartsWith("EM") || line.StartsWith("AL"))
			{
				string[] arr = null;

				arr = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				int maalaji = 2;
				if (arr != null)
					maalaji = arr.Length - 1;

				if (true == soilTypeConversions.ContainsKey(arr[maalaji]))
				{
					arr[maalaji] = soilTypeConversions[arr[maalaji]];
					line = String.Join(" ", arr);
				}
			}
			return true;
		}

		bool ReadSoilTypeFile()
		{
			// The path is relative to the process's current directory; a missing file leaves the
			// dictionary empty, which turns conversions off.
			string fileName = ".\\maalajimuunnokset.ini";
			if (!System.IO.File.Exists(fileName))
				return false;
			using (StreamReader sr = new StreamReader(fileName))
			{
				string line;
				while ((line = sr.ReadLine()) != null)
				{
					// Each line needs at least two tab-separated fields; extra fields are ignored,
					// and a repeated key keeps its first value and shows a message box.
					string[] arr = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (arr.Length > 1)
					{
						if (true == soilTypeConversions.Keys.Contains(arr[0]))
						{
							MessageBox.Show("Korvattava teksti " + arr[0] + " on maalajimuunnokset.ini -tiedostossa kahdesti.");
						}
						else
						{
							soilTypeConversions.Add(arr[0], arr[1]);
						}
					}
				}
			}
			return true;
		}

		private void AddLbRow(string lbType, string val)
		{
			// LB rows go to the last metering of the current location.
			idb.AddLbRowToLastMeasurementRow(lastAddedLocationRow, lbType, val);
		}

		private void AddRkRow(string meshSize, string passage)
		{
			idb.AddRkRow(lastAddedLocationRow, meshSize, passage);
		}

		private void AddSoAllCommon2Row(string keytxt, string[] array)
		{
			// GL, TX and AT records in metering mode are joined from the second token onward and
			// stored as one row keyed by the record code.
			if (lastAddedLocationRow != null)
			{
				string txt = "";
				idb.SetTabValueBeginningFrom(1, ref array, ref txt);
				idb.AddSoAllCommon2Row(lastAddedLocationRow, keytxt, txt, 0);
			}
		}

		public void AddRowErrorForDuplicates(DataRow metering, IdbLocationRowPacket location, string line, List<string> values)
		{
			// 0 = normaali duplikaatti, 1 = maalajillinen duplikaatti
			int showMode = -1;

			// The rejected values are parsed again only to see whether the duplicate carries a
			// soil type; a non-empty MAALAJI selects the soil-type messages.
			DataRow tmpMeasRow = idb.ParseMeasurementRow(lastAddedLocationRow, values.ToArray());
			if (null != tmpMeasRow &&
					tmpMeasRow.Table.Columns.Contains("MAALAJI") &&
					false == tmpMeasRow.IsNull("MAALAJI") &&
					tmpMeasRow["MAALAJI"].ToString() != "")
			{
				showMode = 1;
			}
			else
			{
				showMode = 0;
			}

			string meteringErr = metering.RowError;
			string locationErr = location.RowError;

			// New text is appended to any existing error after a newline, so repeated duplicates
			// build up a list of rejected lines.
			if (meteringErr != "")
				meteringErr += "\n";

			if (1 == showMode)
				meteringErr += "Virhe: maalajillinen duplikaatti syvyys. Tarkista tämän tiedon oikeellisuus. Hylätty rivi: " + line;
			else
				meteringErr += "Virhe: duplikaatti syvyys. Tarkista tämän tiedon oikeellisuus. Hylätty rivi: " + line;

			// On a location that already has errors, the soil-type heading is added only once, and
			// each rejected line follows on its own line.
			if (locationErr != "")
			{
				if (1 == showMode)
				{
					if (false == locationErr.Contains("maalajillinen duplikaatti"))
						locationErr += "\nVirhe: mittaustiedoissa on maalajillinen duplikaatti syvyys. Virheet:";
				}
				locationErr += "\n" + line;
			}
			else if (1 == showMode)
				locationErr = "Virhe: mittaustiedoissa on maalajillinen duplikaatti syvyys. Virheet:" + "\n" + line;
			else
				locationErr = "Virhe: mittaustiedoissa on duplikaatti syvyys. Virheet:" + "\n" + line;

			// Aseta virhe vain jos aiempaa virhetä ei löydy.
			if (metering.RowError != "" || location.RowError != "")
			{
				metering.RowError = meteringErr;
				location.RowError = locationErr;
			}
			else
			{
				if (ShowErrorMode.DuplicateDepths == showErrorMode)
				{
					metering.RowError = meteringErr;
					location.RowError = locationErr;
				}
				else if (ShowErrorMode.DuplicateDepthsWithSoilType == showErrorMode && 1 == showMode)
				{
					metering.RowError = meteringErr;
					location.RowError = locationErr;
				}
			}
		}

		private bool IsDuplicateMeteringDepth(double depth, double depth2)
		{
			// With no earlier metering there is nothing to compare, so the first metering of a
			// location is never a duplicate.
			if (lastAddedLocationRow.LastMeasurementRow == null)
				return false;
			double lastRowDepth = double.NaN;
			if (lastAddedLocationRow.LastMeasurementRow.Table.Columns.Contains("SYVYYS"))
				lastRowDepth = NpConverter.StringToDouble(lastAddedLocationRow.LastMeasurementRow["SYVYYS"].ToString(), true);

			double lastRowDepth2 = double.NaN;
			if (lastAddedLocationRow.LastMeasurementRow.Table.Columns.Contains("SYVYYS2") && lastAddedLocationRow.LastMeasurementRow["SYVYYS2"] != DBNull.Value)
				lastRowDepth2 = NpConverter.StringToDouble(lastAddedLocationRow.LastMeasurementRow["SYVYYS2"].ToString(), true);

			bool first = false;
			if (!double.IsNaN(lastRowDepth) && !double.IsNaN(depth))
			{
				// Comparing against double.Epsilon makes this, in practice, an exact equality
				// test; 2.5 against 2.5 matches, while 2.5 against 2.50001 does not.
				if (Math.Abs(depth - lastRowDepth) <= double.Epsilon)
					first = true;
			}

			bool? second = null;
			if (!double.IsNaN(lastRowDepth2) && !double.IsNaN(depth2))
			{
				if (Math.Abs(depth2 - lastRowDepth2) <= double.Epsilon)
					second = true;
				else
					second = false;
			}

			// When both rows have a second depth, both depths must match; otherwise only the first
			// depth decides.
			if (second != null)
			{
				if (first == true && second == true)
					return true;
				else
					return false;
			}

			return first;
		}

		/// <summary>
		/// Creates and adds a new location row from the data found from 
		/// XY or YX row in the file.
		/// </summary>
		private void AddLocationRow()
		{
			// GetLocationRow gets the coordinates as decimals, converted from the doubles read
			// from the line.
			InternalDatabase.SO_LOCATIONRow lrow = idb.GetLocationRow(Convert.ToDecimal(x), Convert.ToDecimal(y), Convert.ToDecimal(z));

			string ptunnus = tt_ptunnus;
			string ptunnus2 = xy_tunnus2;

			if (UsePtunnus2AsPrimary == true)
			{
				ptunnus2 = tt_ptunnus;
				ptunnus = xy_tunnus2;
			}

			// An empty primary identifier becomes "0".
			if (string.IsNullOrEmpty(ptunnus))
			{
				ptunnus = "0";
			}

			lastAddedLocationRow = idb.AddLocationRowPacket(lrow, om_nimi, ml_nimi, or_nimi, ty_nro, ty_nimi, pk_nro, pk_kairaaja, pk_tarkastaja, pk_kasittelija, pk_digitoitu, pk_olosuhde, ttDrillingType, tt_luokka, ptunnus, tt_standardi, tt_nayttotin, la_nro, la_selitys, la_karjen_koko, ln_linja, ln_paalu, ln_etaisyys, gr_nimi, gr_paivays, gr_ohjelmoija, ptunnus2, date, gl_tekstirivit, at_tekstirivit, tx_tekstirivit, zp_kaikantaso, zp_mptaso, zp_spylataso, zp_suodalataso, zp_ylataso, tp_paines, tp_phalk, tp_suodmalli, tp_suodpit, tp_ylarakenne, lp_asemtaka, lp_lisatieto, lp_lukittu, lp_lukomist, lp_mkohta);

			// The angles are copied only when the sounding table has the matching column; the
			// value read into kk_suuntakulma goes to PYSTYKULMA and kk_pystykulma goes to
			// SUUNTAKULMA.
			if (!double.IsNaN(kk_suuntakulma) && lastAddedLocationRow.SoundingRow.Table.Columns.Contains("PYSTYKULMA"))
			{
				lastAddedLocationRow.SoundingRow["PYSTYKULMA"] = kk_suuntakulma;
			}

			if (!double.IsNaN(kk_pystykulma) && lastAddedLocationRow.SoundingRow.Table.Columns.Contains("SUUNTAKULMA"))
			{
				lastAddedLocationRow.SoundingRow["SUUNTAKULMA"] = kk_pystykulma;
			}

			if (kk_halkaisija != null && kk_halkaisija != "" && lastAddedLocationRow.SoundingRow.Table.Columns.Contains("HALKAISIJA"))
			{
				lastAddedLocationRow.SoundingRow["HALKAISIJA"] = kk_halkaisija;
			}

			// Empty all
			om_nimi = null;
			ml_nimi = null;
			or_nimi = null;
			pk_nro = null;
			pk_kairaaja = null;
			pk_tarkastaja = null;
			pk_kasittelija = null;
			pk_digitoitu = null;
			pk_olosuhde = null;
			la_nro = null;
			la_selitys = null;
			la_karjen_koko = null;
			ln_linja = null;
			ln_paalu = double.NaN;
			ln_etaisyys = double.NaN;
			gr_nimi = null;
			gr_paivays = null;
			gr_ohjelmoija = null;
			gl_tekstirivit.Clear();
			at_tekstirivit.Clear();
			tx_tekstirivit.Clear();
			date = defaultDate;
			waitForNextMetering = false;
			kk_suuntakulma = double.NaN;
			kk_pystykulma = double.NaN;
			kk_halkaisija = null;
			ty_nimi = null;
			zp_kaikantaso = double.NaN;
			zp_mptaso = double.NaN;
			zp_spylataso = double.NaN;
			zp_suodalataso = double.NaN;
			zp_ylataso = double.NaN;
			tp_ylarakenne = null;
			tp_suodpit = double.NaN;
			tp_paines = null;
			tp_phalk = null;
			tp_suodmalli = null;
			tp_ylarakenne = null;
			lp_asemtaka = null;
			lp_lisatieto = null;
			lp_lukittu = null;
			lp_lukomist = null;
			lp_mkohta = null;
		}

		// 07.11.2010 
		/// <summary>
		/// Sets same error information to given InspectionRow and parent SO_LOCATION row.
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="row">DataRow to set error information to</param>
		/// <param name="errorText">Error text to set</param>
		private void SetRowErrorAndParentRowError(DataSet ds, DataRow row, string errorText)
		{
			// Without a RowId column, a LOCATION table or a matching location row, the method
			// returns without setting either error.
			if (!row.Table.Columns.Contains("RowId"))
				return;

			if (!ds.Tables.Contains("LOCATION"))
				return;

			string idStr = row["RowId"].ToString();

			// Single quotes are doubled so that the id can sit inside a quoted DataTable.Select
			// filter.
			DataRow[] locations = ds.Tables["LOCATION"].Select("RowId = '" + idStr.Replace("'", "''") + "'");

			if (null == locations || locations.Length < 1)
				return;

			DataRow location = locations[0];

			// Existing error text is kept and the new text is appended on a new line, on the row
			// and on its location alike.
			if (row.RowError == null || row.RowError == "")
				row.RowError = errorText;
			else
				row.RowError = row.RowError + "\n" + errorText;

			if (location.RowError == null || location.RowError == "")
				location.RowError = errorText;
			else
				location.RowError = location.RowError + "\n" + errorText;
		}

		#endregion

		#region Static Functions
		public static ShowErrorMode GetShowErrorMode(int mode)
		{
			switch (mode)
			{
				case 0:
					return ShowErrorMode.None;
				case 1:
					return ShowErrorMode.DuplicateDepths;
				case 2:
					return ShowErrorMode.DuplicateDepthsWithSoilType;
				// Any value other than 0, 1 or 2 falls back to DuplicateDepths; for example, 5
				// gives DuplicateDepths.
				default:
					return ShowErrorMode.DuplicateDepths;
			}
		}

		#endregion
	}
}
