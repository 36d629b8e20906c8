/*
 * Loads named mapping sections from an XML file located through Transformer.FindFile, then looks
 * them up by section name or by a regulation code. Read must run first. It clears the earlier
 * sections, so GetSection and FindValue see only the latest read. A failed read leaves the set
 * empty or partly filled.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningKuntaGml
{
  /// <summary>
  /// mapping.json tiedoston tiedot
  /// </summary>
  public class Mapping
  {
    public string MappingFileName { get; private set; }
    private Dictionary<string, MappingSection> _mappingSections = new Dictionary<string, MappingSection>();
    /// <param name="mappingFileName">Tiedoston nimi, josta tiedot luetaan (=Import-Mapping-Tiedosto tai Export-Mapping-Tiedosto)</param>
    public Mapping(bool isImport, string mappingFileName)
    {
      IsImport = isImport;
      MappingFileName = mappingFileName;
    }

    /// <summary>
    /// Onko Import-tilassa
    /// </summary>
    internal bool IsImport { get; private set; }
    /// <summary>
    /// Lue tiedoston tiedot
    /// </summary>
    /// <returns>Onko tiedoston lukeminen onnistunut</returns>
    internal bool Read()
    {
      // Clearing first means an early false return also drops the sections from any earlier read.
      _mappingSections.Clear();
      if (Application.DocumentManager.MdiActiveDocument == null)
        return false;
      var filePath = Transformer.FindFile(MappingFileName, false);
      if (filePath == null)
      {
        Drawing.WriteLine($"Tiedostoa {MappingFileName} ei löytynyt.");
        return false;
      }
      try
      {
        return ReadXml(filePath);
      }
      catch (Exception ex)
      {
        // Errors from loading the XML or from building a MappingSection are reported and returned
        // as false rather than thrown.
        Drawing.WriteLine($"Virhe tiedoston {filePath} luvussa :\n{ex.Message}");
        return false;
      }
    }
    /// <summary>
    /// Lue Xml-muotoinen tiedosto
    /// </summary>
    private bool ReadXml(string filePath)
    {
      var xDoc = XDocument.Load(filePath);
      var xElem = xDoc.Root.Elements("mappingSection");
      foreach (var xTag in xElem)
      {
        var section = new MappingSection(xTag, IsImport);
        // If two sections share a name, the later one in the file replaces the earlier.
        _mappingSections[section.Name] = section;
      }
      return true;
    } // ReadXml
    /// <summary>
    /// Palauttaa viittauksen sektiotietoihin
    /// </summary>
    internal MappingSection GetSection(string sectionName)
    {
      if (sectionName == null)
        return null;
      if (_mappingSections.TryGetValue(sectionName, out var section))
        return section;
      return null;
    }
    /// <summary>
    /// Palauttaa etsityn sectionin
    /// </summary>
    /// <param name="regCode">Määräyksen koodi</param>
    internal string FindValue(string regCode, out MappingSection section)
    {
      section = null;
      foreach (var mappingSection in _mappingSections.Values)
      {
        // The first section that knows regCode wins; when several do, the choice follows
        // dictionary enumeration order, not the file order.
        var mappingValue = mappingSection.GetValue(regCode, false);
        if (mappingValue != null)
        {
          section = mappingSection;
          return mappingValue;
        }
      }
      // Null, with section also null, means no section holds the code.
      return null;
    }
  }
}
