/*
 * Writes regulation records to an Oracle database across three tables: the text lines go to
 * VIDKASELI, the header row to VIDKATYPE and the subclass link to NPAPREGCLASS. NewRegulation
 * inserts the text lines and then the header. UpdateRegulation deletes and reinserts the text
 * lines, updates or inserts the header, then saves the classification. DeleteFromDatabase removes
 * the text lines and then the header if one exists. Each database method uses the caller's open
 * connection, shows a MessageBox on failure and returns false, and the composite methods stop at
 * the first false, so steps already done stay in the database.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;

namespace RegulationEditor
{
    /// <summary>
    /// Holds no state: every method works only on the Regulation and connection passed in, so one
    /// instance can serve any number of saves.
    /// </summary>
    public class SavingDatabase
    {
        public SavingDatabase()
        {
        }

        /// <summary>
        /// Inserts the text lines before the header row. If the lines fail, no header is written,
        /// but if the header fails the lines already inserted stay.
        /// </summary>
        public bool NewRegulation(Regulation savereg, OracleConnection oConnection)
        {
            if (!SaveVidkaseli(savereg, oConnection)) return false;
            if (!SaveVidkatype(savereg, oConnection)) return false;
            return true;
        }

        public bool UpdateRegulation(Regulation savereg, OracleConnection oConnection)
        {
            if (savereg.koodi.IndexOf('$') > -1)
            {
                savereg.koodi = CommonTools.CleanCode(savereg.koodi);
            }
            // Line breaks become '¤' so the text splits into one entry per line. For example,
            // "a\r\nb" gives ["a","b"] and rivino "2", while an empty text still gives one empty
            // entry and rivino "1". A '¤' typed in the text also splits there, and the second
            // Replace in SaveVidkaseli finds nothing left to change.
            savereg.finselite = savereg.finselite.Replace("\r\n", "¤");
            string[] sFinrivit = savereg.finselite.Split('¤');
            savereg.rivino = sFinrivit.Length.ToString();
            string sqlstring = "";
            string sqlstring2 = "";

            // Text lines are replaced wholesale: all rows for the code are deleted, then every
            // line is inserted again with fresh 1-based RIVINO values, so removed or reordered
            // lines leave no stale rows.
            if (!DeleteVidkaseli(savereg, oConnection)) return false;
            if (!SaveVidkaseli(savereg, oConnection)) return false;

            // This check runs after the text lines were rewritten, so an empty Kuvaus keeps the
            // new lines but skips the header and the classification, and reports failure without
            // any message.
            if (savereg.Kuvaus == "") return false;

            // The three flag values are spliced into the SQL text as the *AsSql properties produce
            // them, while the free-text fields are bound as parameters. BindByName lets the
            // parameters be added in any order.
            sqlstring = "UPDATE VIDKATYPE SET KUVAUS = :kuvaus,VIITE = :viite,PIKAVALINTA = " + savereg.PikaAsSql + ",KATKAISUESTO = " + savereg.KatkaisuAsSql + ",KAAVAKOHTAINEN = " + savereg.KaavakohtainenAsSql + ",OHJE = :ohje WHERE KOODI = :koodi";
            try
            {
                OracleCommand oCommand3 = new OracleCommand(sqlstring, oConnection);
                oCommand3.BindByName = true;
                oCommand3.Parameters.Add("kuvaus", savereg.Kuvaus);
                oCommand3.Parameters.Add("viite", savereg.Viite);
                oCommand3.Parameters.Add("ohje", savereg.Info);
                oCommand3.Parameters.Add("koodi", savereg.Koodi);
                // Zero updated rows means no header row exists for this code, so the same values
                // are inserted instead. KENTTA is fixed to 'MAARTP' and TASO left NULL, the same
                // shape SaveVidkatype writes.
                if (oCommand3.ExecuteNonQuery() == 0)
                {
                    sqlstring2 = "INSERT INTO VIDKATYPE(KENTTA,KOODI,KUVAUS,VIITE,TASO,PIKAVALINTA,KATKAISUESTO,KAAVAKOHTAINEN,OHJE) VALUES( 'MAARTP',:koodi,:kuvaus,:viite,NULL," + savereg.PikaAsSql + "," + savereg.KatkaisuAsSql + "," + savereg.KaavakohtainenAsSql + ",:ohje)";
                    try
                    {
                        OracleCommand oCommand4 = new OracleCommand(sqlstring2, oConnection);
                        oCommand4.BindByName = true;
                        oCommand4.Parameters.Add("koodi", savereg.Koodi);
                        oCommand4.Parameters.Add("kuvaus", savereg.Kuvaus);
                        oCommand4.Parameters.Add("viite", savereg.Viite);
                        oCommand4.Parameters.Add("ohje", savereg.Info);
                        oCommand4.ExecuteNonQuery();
                        oCommand4.Dispose();
                    }
                    catch (OracleException ex)
                    {
                        MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                        return false;
                    }
                }
                oCommand3.Dispose();
            }
            catch (OracleException ex)
            {
                MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                return false;
            }
            // The classification is saved here on every update. SaveVidkatype saves it only when
            // mainForm.torsaniaversio is set.
            SaveClassification(savereg, oConnection);
            // True is returned whatever SaveClassification reports; a classification failure shows
            // only its own message.
            return true;
        }

        public bool DeleteFromDatabase(Regulation savereg, OracleConnection oConnection)
        {
            if (savereg.koodi.IndexOf('$') > -1)
            {
                savereg.koodi = CommonTools.CleanCode(savereg.koodi);
            }
            savereg.finselite = savereg.finselite.Replace("\r\n", "¤");
            savereg.finselite.Split('¤');
            string sqlstring = "";

            // Text lines are deleted first; if that fails, the header is left untouched.
            if (!DeleteVidkaseli(savereg, oConnection)) return false;

            string sKoodi = savereg.koodi;
            // The lookup only decides whether a header row exists. DISTINCT with an equality
            // filter returns at most one value, and dbKoodi stays empty when no row matches.
            OracleCommand oQuery = new OracleCommand("SELECT DISTINCT KOODI FROM VIDKATYPE WHERE KOODI = :koodi ORDER BY KOODI", oConnection);
            oQuery.BindByName = true;
            oQuery.Parameters.Add("koodi", sKoodi);
            OracleDataReader oReader;
            String dbKoodi = "";

            try
            {
                oReader = oQuery.ExecuteReader();
                while (oReader.Read())
                {
                    dbKoodi = oReader.GetString(0);
                }
                oReader.Dispose();
                oQuery.Dispose();

                // With no header row the method still returns true, so deleting a code that had
                // only text lines, or nothing at all, counts as success. NPAPREGCLASS rows are not
                // removed here.
                if (dbKoodi != "")
                {
                    sqlstring = "DELETE FROM VIDKATYPE WHERE KOODI = :koodi";
                    try
                    {
                        OracleCommand oCommand = new OracleCommand(sqlstring, oConnection);
                        oCommand.BindByName = true;
                        oCommand.Parameters.Add("koodi", savereg.koodi);
                        oCommand.ExecuteNonQuery();
                        oCommand.Dispose();
                    }
                    catch (OracleException ex)
                    {
                        MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                        return false;
                    }
                }
            }
            catch (OracleException ex)
            {
                // Failures while querying use a different caption from failures while deleting,
                // which the inner try catches itself.
                MessageBox.Show(ex.Message, "Tietokannan hakuvirhe");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Tietokannan hakuvirhe");
                return false;
            }
            return true;
        }

        public bool SaveVidkaseli(Regulation savereg, OracleConnection oConnection)
        {
            if (savereg.Koodi.IndexOf('$') > -1)
            {
                savereg.Koodi = CommonTools.CleanCode(savereg.Koodi);
            }

            savereg.finselite = savereg.finselite.Replace("\r\n", "¤");
            string[] sFinrivit = savereg.finselite.Split('¤');
            string sqlstring = "";

            // Each line becomes one row with RIVINO counted from 1 and the same Arvo and passive
            // flag on every row. For example, "A¤B" gives (1,'A') and (2,'B'). A failure stops the
            // loop and leaves the rows already inserted.
            for (int i = 0; i < sFinrivit.Length; i++)
            {
                sqlstring = "INSERT INTO VIDKASELI(KOODI,RIVINO,ARVO,RIVI,LANG,PASSIIVINEN) VALUES( :koodi, " + (i + 1).ToString() + ", :arvo, :rivi, 'FIN', " + savereg.PassiivinenAsSql + ")";
                try
                {
                    OracleCommand oCommand = new OracleCommand(sqlstring, oConnection);
                    oCommand.BindByName = true;
                    oCommand.Parameters.Add("koodi", savereg.Koodi);
                    oCommand.Parameters.Add("arvo", savereg.Arvo);
                    oCommand.Parameters.Add("rivi", sFinrivit[i]);
                    oCommand.ExecuteNonQuery();
                    oCommand.Dispose();
                }
                catch (OracleException ex)
                {
                    MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                    return false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                    return false;
                }
            }

            // Swedish text is optional: when it is empty no SWE rows are written, unlike the
            // Finnish text, which always gives at least one row. SWE rows are numbered from 1
            // independently of the FIN rows, and LANG tells them apart.
            if (savereg.sweselite != "")
            {
                savereg.sweselite = savereg.sweselite.Replace("\r\n", "¤");
                string[] sSweRivit = savereg.sweselite.Split('¤');
                for (int i = 0; i < sSweRivit.Length; i++)
                {
                    sqlstring = "INSERT INTO VIDKASELI(KOODI,RIVINO,ARVO,RIVI,LANG,PASSIIVINEN) VALUES( :koodi, " + (i + 1).ToString() + ", :arvo, :rivi, 'SWE', " + savereg.PassiivinenAsSql + ")";
                    try
                    {
                        OracleCommand oCommand = new OracleCommand(sqlstring, oConnection);
                        oCommand.BindByName = true;
                        oCommand.Parameters.Add("koodi", savereg.Koodi);
                        oCommand.Parameters.Add("arvo", savereg.Arvo);
                        oCommand.Parameters.Add("rivi", sSweRivit[i]);
                        oCommand.ExecuteNonQuery();
                        oCommand.Dispose();
                    }
                    catch (OracleException ex)
                    {
                        MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Always inserts a new header row and never updates one. UpdateRegulation uses
        /// update-then-insert instead.
        /// </summary>
        public bool SaveVidkatype(Regulation savereg, OracleConnection oConnection)
        {
            if (savereg.Koodi.IndexOf('$') > -1)
            {
                savereg.Koodi = CommonTools.CleanCode(savereg.Koodi);
            }
            string sqlstring = "";
            sqlstring = "INSERT INTO VIDKATYPE(KENTTA,KOODI,KUVAUS,VIITE,TASO,PIKAVALINTA,KATKAISUESTO,KAAVAKOHTAINEN,OHJE) VALUES( 'MAARTP', :koodi, :kuvaus, :viite, NULL, " + savereg.PikaAsSql + "," + savereg.KatkaisuAsSql + "," + savereg.KaavakohtainenAsSql + ",:ohje)";
            try
            {
                OracleCommand oCommand2 = new OracleCommand(sqlstring, oConnection);
                oCommand2.BindByName = true;
                oCommand2.Parameters.Add("koodi", savereg.Koodi);
                oCommand2.Parameters.Add("kuvaus", savereg.Kuvaus);
                oCommand2.Parameters.Add("viite", savereg.Viite);
                oCommand2.Parameters.Add("ohje", savereg.Info);
                oCommand2.ExecuteNonQuery();
                oCommand2.Dispose();
            }
            catch (OracleException ex)
            {
                MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                return false;
            }

            // Classification here depends on mainForm.torsaniaversio and its result is ignored, so
            // this method returns true once the header insert has succeeded.
            if (mainForm.torsaniaversio)
            {
                SaveClassification(savereg, oConnection);
            }
            return true;
        }

        /// <summary>
        /// Removes every text row of the code, both FIN and SWE; finding no rows is not an error.
        /// </summary>
        public bool DeleteVidkaseli(Regulation savereg, OracleConnection oConnection)
        {
            if (savereg.koodi.IndexOf('$') > -1)
            {
                savereg.koodi = CommonTools.CleanCode(savereg.koodi);
            }
            string sqlstring = "";
            sqlstring = "DELETE FROM VIDKASELI WHERE KOODI = :koodi";
            try
            {
                OracleCommand oCommand4 = new OracleCommand(sqlstring, oConnection);
                oCommand4.BindByName = true;
                oCommand4.Parameters.Add("koodi", savereg.koodi);
                oCommand4.ExecuteNonQuery();
                oCommand4.Dispose();
            }
            catch (OracleException ex)
            {
                MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                return false;
            }
            return true;
        }

        public bool SaveClassification(Regulation savereg, OracleConnection oConnection)
        {
            OracleCommand oCommand = null;
            try
            {
                // An empty AliluokkaId means the regulation has no subclass, so any existing link
                // is removed rather than written.
                if (savereg.AliluokkaId == "")
                {
                    oCommand = new OracleCommand("DELETE NPAPREGCLASS WHERE REGCODE = :regcode", oConnection);
                    oCommand.BindByName = true;
                    oCommand.Parameters.Add("regcode", savereg.Koodi);
                    oCommand.ExecuteNonQuery();
                }
                else
                {
                    // Tries an update first and inserts only when no row matched, so an existing
                    // link is overwritten rather than added again.
                    oCommand = new OracleCommand("UPDATE NPAPREGCLASS SET SUBCLASSID = :subclassid WHERE REGCODE = :regcode", oConnection);
                    oCommand.BindByName = true;
                    oCommand.Parameters.Add("subclassid", savereg.AliluokkaId);
                    oCommand.Parameters.Add("regcode", savereg.Koodi);
                    int r = oCommand.ExecuteNonQuery();
                    if (r == 0)
                    {
                        // The insert reuses the command and its two bound parameters. Because
                        // BindByName is on, the different placeholder order in the new text still
                        // binds correctly.
                        oCommand.CommandText = "INSERT INTO NPAPREGCLASS(REGCODE,SUBCLASSID) VALUES (:regcode,:subclassid)";
                        oCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (OracleException ex)
            {
                MessageBox.Show(ex.Message, "Virhe tietokannan päivityksessä");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe tietokannan päivityksessä");
                return false;
            }
            finally
            {
                // The command is disposed here on every path, including the early returns from the
                // catch blocks.
                if (oCommand != null) oCommand.Dispose();
            }

            return true;
        }
    }
}
