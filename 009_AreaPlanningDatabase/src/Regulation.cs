/*
 * Holds one plan regulation's display settings, either as defaults or parsed from a settings row
 * containing a call to the settings function. Parsing reads code, layer, type and size from the
 * command arguments, then the quoted text template, the numbers after it, and the tooltip. IsOk
 * becomes true only when parsing reaches its end, and an early return leaves it false.
 */
using System;
using System.Globalization;

namespace AreaPlanningDatabase
{
    public class Regulation
    {
        public static string SettingsFunctionNameAp = "MILEREXApGetRegulationSettings";
        public static string SettingsFunctionNameGp = "MILEREXGpGetRegulationSettings";
        public bool IsOk;

        public Regulation.DBType Type { get; }

        public int MapDrawMethod { get; private set; }

        public int LegendDrawMethod { get; }

        public string Code { get; }

        public string Layer { get; }

        public string SymbolName
        {
            get
            {
                // Drops the first two characters, so Layer K00214 gives 00214.
                return this.Layer.Substring(2);
            }
        }

        public double Size { get; }

        public string Description { get; }

        public string DescriptionSwe { get; }

        public string TextTemplate { get; }

        public int NumTextParams { get; }

        public bool IsText
        {
            get
            {
                return this.Type == Regulation.DBType.Text;
            }
        }

        public bool IsAreaUsage { get; }

        public bool IsGeneralPlan { get; }

        public bool IsAreaBorder { get; }

        public Regulation(Regulation.DBType type, bool isAreaUsage, bool isGeneralPlan)
        {
            this.Type = type;
            this.IsAreaUsage = isAreaUsage;
            this.IsGeneralPlan = isGeneralPlan;
            // Without a settings row, area usage gets layer K00214 and size 3.5, and anything else
            // gets K00299 and 2.5.
            this.Layer = isAreaUsage ? "K00214" : "K00299";
            this.Size = isAreaUsage ? 3.5 : 2.5;
            this.TextTemplate = "%s";
            this.NumTextParams = 1;
            this.IsOk = true;
        }

        public Regulation(string row, bool isAreaUsage, bool isAreaBorder, bool isGeneralPlan)
        {
            this.IsAreaUsage = isAreaUsage;
            this.IsGeneralPlan = isGeneralPlan;
            // Matches the command prefix, e.g. |command=(MILEREXApGetRegulationSettings " for a
            // non-general plan.
            string str1 = "|command=(" + (isGeneralPlan ? Regulation.SettingsFunctionNameGp : Regulation.SettingsFunctionNameAp) + " \"";
            string str2 = "|tooltip=";
            string str3 = "|mode=";
            string str4 = "\"";
            this.IsAreaBorder = isAreaBorder;
            // Takes the text between |mode= and the next |, so "|mode=abc|" gives abc.
            if (row.Contains(str3))
            {
                int num1 = row.IndexOf(str3) + str3.Length;
                int num2 = row.IndexOf("|", num1);
                this.DescriptionSwe = row.Substring(num1, num2 - num1);
            }
            if (!row.Contains(str1))
                return;
            int num = row.IndexOf(str1);
            row = row.Substring(num + str1.Length);
            // Example: CODE" "K00214" 0 3.5 "%s" 1 2 1 )|tooltip=Desc is cut at ")" and split on
            // whitespace. Trimming quotes then gives Code CODE, Layer K00214, Type 0 and Size 3.5.
            string[] strArray = row.Substring(0, row.IndexOf(")")).Split(new char[0]);
            if (strArray.Length < 2)
                return;
            this.Code = strArray[0].Trim(new char[1] { '"' });
            this.Layer = strArray[1].Trim(new char[1] { '"' });
            int result1;
            if (strArray.Length > 2 && int.TryParse(strArray[2], out result1))
                this.Type = (Regulation.DBType)result1;
            double result2;
            if (strArray.Length > 3 && double.TryParse(strArray[3], NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture, out result2))
                this.Size = result2;
            // The code's opening quote belongs to the prefix, so the fourth quote found from index
            // 1 opens the template, which is %s in the example.
            num = row.IndexOf(str4, 1);
            num = row.IndexOf(str4, num + 1);
            num = row.IndexOf(str4, num + 1);
            num = row.IndexOf(str4, num + 1);
            row = row.Substring(num);
            num = row.IndexOf(str4, 1);
            this.TextTemplate = row.Substring(1, num - 1);
            // Skips the closing quote and a space, leaving 1 2 1 )|tooltip=Desc. Those words give
            // MapDrawMethod 1, LegendDrawMethod 2 and NumTextParams 1.
            row = row.Substring(num + 2);
            strArray = row.Split(new char[0]);
            int result3;
            if (strArray.Length != 0 && int.TryParse(strArray[0], out result3))
                this.MapDrawMethod = result3;
            int result4;
            if (strArray.Length > 1 && int.TryParse(strArray[1], out result4))
                this.LegendDrawMethod = result4;
            int result5;
            if (strArray.Length > 2 && int.TryParse(strArray[2], out result5))
                this.NumTextParams = result5;
            if (row.Contains(str2))
            {
                num = row.IndexOf(str2) + str2.Length;
                // Takes the rest of the row, which is Desc in the example.
                this.Description = row.Substring(num);
            }
            this.IsOk = true;
        }

        public bool IsLineWithText
        {
            get
            {
                // The default constructor's "%s" template makes any Line regulation it builds
                // count here.
                if (this.Type == Regulation.DBType.Line)
                    return !string.IsNullOrWhiteSpace(this.TextTemplate);
                return false;
            }
        }

        public enum DBType
        {
            AreaUsage = 0,
            Symbol = 1,
            Text = 2,
            Rule = 3,
            Line = 4,
            RegulationGeometryLine = 5,
        }
    }
}
