/*
 * Holds one typed regulation value, built directly, from a GML value element, or by classifying
 * free text. The XML constructor picks the type from the local name of the element's first child.
 * The text constructor tries a two-part range, then a Roman numeral, then a plain number, and
 * otherwise falls back to text in the given language. IsNumeric and RomanToInteger support that
 * classification, and ToString joins a range as "min-max".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace AreaPlanningKuntaGml
{
  internal class PlanValue
  {
    internal enum ValueType
    {
      Unknown = 0,
      Text = 1,
      Numeric = 2,
      Geometry = 3,
      NumericRange = 4,
      ElevationPoint = 5,
      ElevationRange = 6
    }

    internal string TypeString { get; }
    internal ValueType Type { get; }
    internal string Value { get; }
    internal string Value2 { get; }
    /// <summary>
    /// Set to the given language only when free text ends up classified as text.
    /// </summary>
    internal string Lang { get; set; } = "fin";
    internal XElement Geometry { get; }

    /// <summary>
    /// Only I, V, X and L are recognised. Any other character, lowercase included, makes
    /// RomanToInteger return 0.
    /// </summary>
    private static Dictionary<char, int> RomanMap = new Dictionary<char, int> { { 'I', 1 }, { 'V', 5 }, { 'X', 10 }, { 'L', 50 } };

    internal PlanValue(string value, ValueType type)
    {
      Value = value;
      Type = type;
    }

    internal PlanValue(XElement valueElement)
    {
      if (valueElement == null) return;
      // First throws when the element has no child elements.
      var valueXml = valueElement.Elements()?.First();
      TypeString = valueXml?.Name?.LocalName;
      Value = valueXml?.Value;
      if (TypeString == "TextValue")
      {
        Type = ValueType.Text;
      }
      else if (TypeString == "NumericValue")
      {
        Type = ValueType.Numeric;
      }
      else if (TypeString == "GeometryValue")
      {
        Type = ValueType.Geometry;
        // The geometry is the first child of the value's first child, and its XML text replaces
        // Value.
        Geometry = valueXml?.Elements()?.First().Elements()?.First();
        Value = Geometry.ToString();
      }
      else if (TypeString == "NumericRange" || TypeString == "ElevationRange")
      {
        Type = ValueType.NumericRange;
        Value = valueXml.Element(NationalSchemaDocument.nsPlan + "minimumValue")?.Value;
        Value2 = valueXml.Element(NationalSchemaDocument.nsPlan + "maximumValue")?.Value;
      }
      else if (TypeString == "ElevationPoint")
      {
        Type = ValueType.ElevationPoint;
      }
      else if (TypeString == "ElevationRange")
      {
        Type = ValueType.ElevationRange;
      }
      else Type = ValueType.Unknown;
    }

    // valueText lang_value, for example "136a Kortteli 55 rakennusala 480 m2" or "51 - 260 em" or "136a"
    internal PlanValue(string valueText, string language, bool acceptRomanNumbers = true)
    {
      if (string.IsNullOrWhiteSpace(valueText)) return;
      // Splitting on '-' drops empty parts. For example, "51-260" becomes a range with Value "51"
      // and Value2 "260", while "-5" yields one part and is not treated as a range.
      var rangeParts = valueText.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
      if (rangeParts.Length == 2 && IsNumeric(rangeParts[0], acceptRomanNumbers) && IsNumeric(rangeParts[1], acceptRomanNumbers))
      {
        TypeString = "NumericRange";
        Type = ValueType.NumericRange;
        Value = rangeParts[0];
        // Roman parts are converted, so "II-IV" gives "2" and "4". Arabic parts return 0 here and
        // stay as written.
        var valueNum = RomanToInteger(Value);
        if (valueNum != 0) Value = valueNum.ToString();
        Value2 = rangeParts[1];
        var valueNum2 = RomanToInteger(Value2);
        if (valueNum2 != 0) Value2 = valueNum2.ToString();
        return;
      }
      if (acceptRomanNumbers)
      {
        var num = RomanToInteger(valueText);
        if (num != 0)
        {
          TypeString = "NumericValue";
          Type = ValueType.Numeric;
          Value = num.ToString();
          return;
        }
      }
      // Reached only when the text is not a Roman numeral, or when Roman numerals are disabled.
      // For example, "480" keeps its original text as a Numeric value.
      if (IsNumeric(valueText, false))
      {
        TypeString = "NumericValue";
        Type = ValueType.Numeric;
        Value = valueText;
        return;
      }
      Value = valueText;
      TypeString = "TextValue";
      Type = ValueType.Text;
      Lang = language;
    }

    /// <summary>
    /// Tries an invariant-culture double first, then a current-culture int, then optionally a Roman
    /// numeral.
    /// </summary>
    public static bool IsNumeric(string valueText, bool acceptRomanNumbers)
    {
      if (double.TryParse(valueText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out _)) return true;
      if (int.TryParse(valueText, out _)) return true;
      if (acceptRomanNumbers && RomanToInteger(valueText) != 0) return true;
      return false;
    }

    public static int RomanToInteger(string roman)
    {
      if (!string.IsNullOrWhiteSpace(roman))
      {
        if (roman.All(x => RomanMap.ContainsKey(x)))
        {
          int total = 0;
          for (int i = 0; i < roman.Length; i++)
          {
            if (i + 1 < roman.Length && RomanMap[roman[i]] < RomanMap[roman[i + 1]])
            {
              total -= RomanMap[roman[i]];
            }
            else
            {
              total += RomanMap[roman[i]];
            }
          }
          return total;
        }
      }
      return 0;
    }

    public override string ToString()
    {
      // Value "51" with Value2 "260" gives "51-260". With no Value2, Value is returned unchanged.
      return !string.IsNullOrWhiteSpace(Value2) ? Value + "-" + Value2 : Value;
    }
  }
}
