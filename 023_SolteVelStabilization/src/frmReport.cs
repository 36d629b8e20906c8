using System;
using System.Windows.Forms;

namespace SolteVel.Stabilization
{
    public partial class frmReport : Form
    {
        public frmReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button is hidden in the designer, so the report is built only on Load in practice.
        /// </summary>
        private void btnCreateReport_Click(object sender, EventArgs e)
        {
            createReport();
        }

        /// <summary>
        /// Builds one text block per area from getAreasFromDrawing(true). Values print with two
        /// decimals in the current culture, so 3.14159 gives "3.14", and a null A to D prints
        /// blank; so does a missing diameter or shear strength. On an exception the text box keeps its previous text, because it is set only
        /// after the loop.
        /// </summary>
        private void createReport()
        {
            try
            {
                String sReport = "Stabilization reports";
                foreach (clsStabilization x in clsStabilization.getAreasFromDrawing(true).Values)
                {
                    sReport += "\r\n";
                    sReport += "\r\n";

                    string sA = "";
                    string sB = "";
                    string sDia = "";
                    string sStr = "";

                    if (x.A != null) { sA = ((double)x.A.Value).ToString("0.00"); }
                    if (x.B != null) { sB = ((double)x.B.Value).ToString("0.00"); }
                    if (x.Diameter != null) { sDia = ((double)x.Diameter.Value).ToString("0.00"); }
                    if (x.ShearStrength != null) { sStr = ((double)x.ShearStrength.Value).ToString("0.00"); }

                    sReport += "Alue: " + x.AreaCode + "\r\n" +
                                "Pinta-ala:" + x.getArea().ToString("0.00") + "m²" + "\r\n" +
                                "Yläpintamalli:" + x.getTopLayerName() + "\r\n" +
                                "Alapintamalli:" + x.getBottomLayerName() + "\r\n" +
                                "Pilarijako (A):" + sA + "\r\n" +
                                "Pilarijako (B):" + sB + "\r\n" +
                                "Halkaisija:" + sDia + "\r\n" +
                                "Leikkauslujuus:" + sStr + "\r\n" +
                                "Pilareita:" + x.ColumnCount + "\r\n" ;
                }
                txtReport.Text = sReport;

            }
            catch(Exception ex)
            {
                String sErr = ex.Message;
            }
        }

        private void frmReport_Load(object sender, EventArgs e)
        {
            createReport();
        }
    }
}
