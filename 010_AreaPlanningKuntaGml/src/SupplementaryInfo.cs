/*
 * Holds a supplementary-information code and value, built either from a four-character drawing
 * regulation code with an entity, or from a GML element. The code defaults to "00" and stays that
 * way when the code or href is absent or unrecognised. The first constructor leaves Value null for
 * codes outside its lists.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Xml.Linq;

namespace AreaPlanningKuntaGml
{
  internal class SupplementaryInfo
  {
    internal string Code { get; } = "00";
    internal PlanValue Value { get; }

    internal Entity GeometryEntity { get; }

    public SupplementaryInfo(string regCode, string value, Entity ent)
    {
      // Only a four-character code starting with "20" qualifies. Its last two characters become
      // the Code, so "2012" gives "12", which is stored as a numeric value.
      if (!IsSupplementaryInfo(regCode)) return;

      Code = regCode.Substring(2);

      if (Code == "01" || Code == "12" || Code == "13" || Code == "14") //dimensions, 12=kaavatason korkeusasema, 13= minimikorkeusasema, 14= kattokaltevuus
      {
        Value = new PlanValue(value, PlanValue.ValueType.Numeric);
      }
      else if (Code == "02" || Code == "04" || Code == "08" || Code == "09" || Code == "10" || Code == "11") //text based values, 02=lisätieto, 04= erityinen suunnitteluperuste, 08=sidottu määräys, 09= rakennetavaatimus, 10=suojelumerkintä, 11=ympäristöhäiriö
      {
        Value = new PlanValue(value, PlanValue.ValueType.Text);
      }
      else if (Code == "03") // siirtymämerkintä
      {
        Value = new PlanValue(value, PlanValue.ValueType.Geometry);
        GeometryEntity = ent;
      }
    }

    public SupplementaryInfo(XElement infoElement)
    {
      Code = "00";
      var suppInfoElem = infoElement?.Element(NationalSchemaDocument.nsPlan + "SupplementaryInformation");
      var typeElem = suppInfoElem?.Element(NationalSchemaDocument.nsPlan + "type");
      var regHref = typeElem?.Attribute(NationalSchemaDocument.nsXlink + "href")?.Value;
      if (regHref != null)
      {
        // Takes the last two characters of the href; an href shorter than two
        // characters throws.
        Code = regHref.Substring(regHref.Length - 2);
      }
      var valueElem = suppInfoElem?.Element(NationalSchemaDocument.nsPlan + "value");
      if (valueElem != null)
      {
        // The value's type is taken from the child element name, as PlanValue's XML constructor
        // does.
        Value = new PlanValue(valueElem);
      }
    }

    public static bool IsSupplementaryInfo(string regCode)
    {
      // For example, "2003" qualifies, while "203" and "3003" do not.
      return regCode.StartsWith("20") && regCode.Length == 4;
    }
  }
}
