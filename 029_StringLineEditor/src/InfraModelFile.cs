/*
 * Loads an InfraModel or LandXML transfer file into an XmlDocument, reads alignments, surfaces,
 * breaklines and plan features from it into drawing objects, and writes edited data back into the
 * same in-memory document until Save writes it to disk. Load must succeed first: it picks the
 * input and output paths through a file dialog, parses the file and binds the root namespace to
 * the "lx" prefix used by the XPath queries. Most read and write methods return an empty result or
 * false while isLoaded is false. Static dictionaries read from mapping files translate between
 * InfraCoding codes and proprietary layer codes in both directions. Problems are reported to the
 * user through Drawing.WriteLine rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Exception = System.Exception;

namespace StringLineEditor
{
    /// <summary>
    /// Keeps one parsed document per instance, and the mapping tables that every instance shares.
    /// </summary>
    class InfraModelFile : InfraModelXml
    {
        /// <summary>
        /// The parsed file. Every read and write below works on this tree, and nothing reaches disk
        /// until Save.
        /// </summary>
        protected XmlDocument doc;
        /// <summary>
        /// Set only at the end of a successful Load, so a failed or cancelled Load leaves the
        /// instance unusable for reading and writing.
        /// </summary>
        protected bool isLoaded;
        /// <summary>
        /// Chooses the Load mode: true starts from the template and asks where to save, false opens
        /// an existing file.
        /// </summary>
        protected bool isNewFile;

        /// <summary>
        /// Filled from IMCodings.csv split on ';', first column to second. WritePlanFeatures looks
        /// up an InfraCoding code here to get the second argument of the InfraCoding it writes.
        /// </summary>
        internal static Dictionary<string, string> ImCodings;
        /// <summary>
        /// From IMMappings.txt, first token to second token. Gives the InfraCoding code for a
        /// proprietary code when a plan feature has none of its own.
        /// </summary>
        internal static Dictionary<string, string> ImMappingsOut;
        /// <summary>
        /// The same file reversed, second token to first. When two lines share a second token, the
        /// later line wins because entries are set through the indexer.
        /// </summary>
        internal static Dictionary<string, string> ImMappingsIn;
        /// <summary>
        /// Keys are the first token with "M" put in front, and values are the rest of the line.
        /// ReadMappingFile has a special branch for this file.
        /// </summary>
        static Dictionary<string, string> layerDescriptions;

        /// <summary>
        /// Read with a null delimiter, so the keys are the line counters "0", "1", … in file order
        /// and the values are whole lines.
        /// </summary>
        internal static Dictionary<string, string> ImSwitchTypes;
        /// <summary>
        /// First token to second token from IMPoleTypes.txt.
        /// </summary>
        static Dictionary<string, string> imPoleTypes;
        /// <summary>
        /// Set by Load. For a new file this is the template path, otherwise the file the user
        /// opened.
        /// </summary>
        internal string InputFilePath { get; private set; } = null;
        /// <summary>
        /// Set by Load. It is the dialog choice for a new file, or the input name with "_u" added
        /// for an existing one.
        /// </summary>
        internal string OutputFilePath { get; private set; } = null;

        /// <summary>
        /// Only records the mode; no dialog or file access happens until Load.
        /// </summary>
        internal InfraModelFile(bool isNewFile)
        {
            this.isNewFile = isNewFile;
        }

        /// <summary>
        /// The dictionaries are created empty first, so if ReadMappingFiles throws part way, the
        /// tables it has not reached stay empty instead of null. The exception is swallowed.
        /// </summary>
        static InfraModelFile()
        {
            ImCodings = new Dictionary<string, string>();
            ImMappingsOut = new Dictionary<string, string>();
            ImMappingsIn = new Dictionary<string, string>();
            ImSwitchTypes = new Dictionary<string, string>();
            imPoleTypes = new Dictionary<string, string>();
            layerDescriptions = new Dictionary<string, string>();
            try
            {
                 ReadMappingFiles();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces each table with a newly read dictionary, so calling it again reloads the
        /// mapping files. A table comes back empty when no AutoCAD document is active (see
        /// ReadMappingFile).
        /// </summary>
        internal static void ReadMappingFiles()
        {
            ImCodings = ReadMappingFile("IMCodings.csv", ";");
            ImMappingsOut = ReadMappingFile("IMMappings.txt", " ");
            ImMappingsIn = ReadMappingFile("IMMappings.txt", " ", true);
            ImSwitchTypes = ReadMappingFile("IMSwitchTypes.txt", null);
            imPoleTypes = ReadMappingFile("IMPoleTypes.txt", " ");
            layerDescriptions = ReadMappingFile("vidtasot.txt", " ");
        }

        /// <summary>
        /// Returns false with a message on a cancelled dialog, an unreadable file or a file that
        /// fails IsValid. Only when every step succeeds is isLoaded set and true returned.
        /// </summary>
        internal bool Load(string fileDialogCaption)
        {
            if (isNewFile)
            {
                // For a new file the dialog chooses only where to save. The content is loaded from
                // the template, so the new document starts as a copy of the template's elements.
                var res = new SaveFileDialog(fileDialogCaption, Settings.DefaultFileName, "xml", "MILEREXImportStrings",
                    SaveFileDialog.SaveFileDialogFlags.AllowAnyExtension);
                if (res.ShowModal() != true)
                {
                    Drawing.WriteLine("Tiedostoa ei valittu.");
                    return false;
                }
                // Reading the template while saving to the dialog's path keeps the template itself
                // unchanged when Save is called with createNewFile true.
                InputFilePath = Settings.TemplateFilePath;
                OutputFilePath = res.Filename;
                Settings.DefaultFileName = res.Filename;

            }
            else
            {
                var res = new OpenFileDialog(fileDialogCaption, Settings.DefaultFileName, "xml", "MILEREXImportStrings",
                    OpenFileDialog.OpenFileDialogFlags.AllowAnyExtension);
                if (res.ShowModal() != true)
                {
                    Drawing.WriteLine("Tiedostoa ei valittu.");
                    return false;
                }
                InputFilePath = res.Filename;
                // An existing file is never the default output: for example "road.xml" gives
                // "road_u.xml" in the same folder.
                var extension = Path.GetExtension(InputFilePath);
                var filename = Path.GetFileNameWithoutExtension(InputFilePath);
                var path = Path.GetDirectoryName(InputFilePath);
                OutputFilePath = Path.Combine(path, filename + "_u" + extension);
                Settings.DefaultFileName = res.Filename;
            }
            // The chosen name is stored before parsing, so it is remembered even when the file
            // then turns out to be invalid.
            Settings.Save();

            doc = new XmlDocument();
            try
            {
                doc.Load(InputFilePath);
                // Normalize merges adjacent text nodes, so the InnerText reads of coordinates and
                // points below see a single text value.
                doc.Normalize();
                if (!IsValid(doc))
                {
                    Drawing.WriteLine("Tiedosto ei ollut InfraModel- tai LandXML-siirtotiedosto.");
                    return false;
                }
                // XPath 1.0 matches unprefixed names only against elements with no namespace.
                // Binding the root's namespace to "lx" lets expressions like "lx:Alignments" find
                // the file's default-namespace elements.
                nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("lx", doc.DocumentElement.NamespaceURI);
            }
            catch (Exception exc)
            {
                // Parse and load exceptions become a message and false; isLoaded keeps its
                // previous value.
                Drawing.WriteLine(exc.Message);
                return false;
            }
            isLoaded = true;
            return true;
        }

        /// <summary>
        /// With fixDuplicateTriangles, surfaces are re-read without points, and only when the file
        /// holds exactly one surface is it deduplicated and written back before saving. With zero
        /// or several surfaces the file is saved unchanged.
        /// </summary>
        internal bool Save(bool createNewFile, bool fixDuplicateTriangles)
        {
            if (fixDuplicateTriangles)
            {
                var surfaces = ReadSurfaces(false);
                if (surfaces.Count == 1)
                {
                    if (fixDuplicateTriangles)
                    {
                        surfaces.First().FixDuplicates();
                    }
                    WriteSurface(surfaces.First());
                }
            }
            try
            {
                // createNewFile picks OutputFilePath. Otherwise the file the document was loaded
                // from is overwritten, which for a new file is the template path.
                doc.Save((createNewFile) ? OutputFilePath : InputFilePath);
            }
            catch (XmlException ex)
            {
                Drawing.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names are taken from the Alignment elements inside each Alignments group. A name is
        /// listed only if that Alignment element also parses as an alignment.
        /// </summary>
        internal List<string> ReadAlignmentNames()
        {
            var text = new List<string>();
            if (!isLoaded)
            {
                return text;
            }
            // Only Alignment elements directly inside an Alignments group directly under the root
            // are considered.
            var bounds = doc.DocumentElement.SelectNodes("lx:Alignments/lx:Alignment", nsmgr);
            foreach (XmlNode xmlNode in bounds)
            {
                // Empty Alignment elements are skipped without any message.
                if (xmlNode.HasChildNodes)
                {
                    var s = ReadAttribute(xmlNode, "name");
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        // The full parse is used only as a check and its result is discarded. A
                        // failing alignment produces this message in addition to any message from
                        // ReadAlignment.
                        var alignment = ReadAlignment(xmlNode);
                        if (alignment != null)
                        {
                            text.Add(s);
                        }
                        else
                        {
                            Drawing.WriteLine("Linjan " + s + " luku tiedostosta ei onnistunut.");
                        }
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Returns parsed alignments in file order, or an empty list when the file is not loaded or
        /// has no Alignments group.
        /// </summary>
        internal List<Alignment> ReadAlignments()
        {
            var list = new List<Alignment>();
            if (!isLoaded)
            {
                return list;
            }
            var bounds = doc.DocumentElement.SelectNodes("lx:Alignments", nsmgr);
            if (bounds == null || bounds.Count == 0)
            {
                return list;
            }
            foreach (XmlNode xmlNode in bounds)
            {
                if (xmlNode.HasChildNodes)
                {
                    // Every child node of the group is passed to ReadAlignment whatever its
                    // element name. A child that does not parse is reported with its name
                    // attribute and skipped.
                    foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                    {
                        var alignment = ReadAlignment(xmlNode2);
                        if (alignment != null)
                        {
                            list.Add(alignment);
                        }
                        else
                        {
                            Drawing.WriteLine("Linjan " + ReadAttribute(xmlNode2, "name") + " luku tiedostosta ei onnistunut.");
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null with a message when the name is missing or no element parses, so a caller
        /// never receives an alignment without elements. The InfraCode is optional.
        /// </summary>
        Alignment ReadAlignment(XmlNode alignmentNode)
        {
            var alignment = new Alignment();
            alignment.Name = ReadAttribute(alignmentNode, "name");
            if (string.IsNullOrWhiteSpace(alignment.Name))
            {
                Drawing.WriteLine("Linjageometrialta puuttuu nimi, ei luettu.");
                return null;
            }
            // Each alignment remembers the file it came from.
            alignment.File = InputFilePath;
            var ic = new InfraCoding();
            if (ic.ReadFrom(alignmentNode, nsmgr))
            {
                alignment.InfraCode = ic.InfraCode;
            }
            var nodes = alignmentNode.SelectNodes("lx:CoordGeom", nsmgr);
            foreach (XmlNode xmlNode in nodes)
            {
                // Numbering restarts at 1 for each CoordGeom and also counts elements that fail.
                // Messages therefore give the element's position, for example "elementti 3" for
                // the third child even when the second was rejected.
                int num = 1;
                foreach (XmlNode xmlNode2 in xmlNode)
                {
                    string elementId = "Linja " + alignment.Name + ", elementti " + num.ToString();
                    AlignmentElement alignmentElement = ReadAlignmentElement(xmlNode2, elementId);
                    if (alignmentElement != null)
                    {
                        alignment.Elements.Add(alignmentElement);
                    }
                    num++;
                }
            }
            if (!alignment.Elements.Any())
            {
                Drawing.WriteLine("Linjageometrialla " + alignment.Name + " ei elementtejä.");
                return null;
            }
            return alignment;
        }

        /// <summary>
        /// Start, End, Center and PI are collected by local name, whatever their order. A missing
        /// "rot" is an error only for a Curve, and every type needs Start and End. The element is
        /// then built according to the element name: Line, Curve or Spiral.
        /// </summary>
        AlignmentElement ReadAlignmentElement(XmlNode elementNode, string elementId)
        {
            AlignmentElement alignmentElement = null;
            Point2d? point2d = null;
            Point2d? point2d2 = null;
            Point2d? point2d3 = null;
            Point2d? point2d4 = null;
            var flag = elementNode.LocalName == "Line";
            var flag2 = elementNode.LocalName == "Curve";
            var flag3 = elementNode.LocalName == "Spiral";
            foreach (XmlNode xmlNode in elementNode)
            {
                if (xmlNode.LocalName == "Start")
                {
                    point2d = ReadPt2d(xmlNode.InnerText);
                }
                else if (xmlNode.LocalName == "End")
                {
                    point2d2 = ReadPt2d(xmlNode.InnerText);
                }
                else if (xmlNode.LocalName == "Center")
                {
                    point2d3 = ReadPt2d(xmlNode.InnerText);
                }
                else if (xmlNode.LocalName == "PI")
                {
                    point2d4 = ReadPt2d(xmlNode.InnerText);
                }
            }
            // Three states: null when "rot" is absent or blank, true for exactly "cw", false for
            // any other value such as "ccw".
            bool? flag4 = null;
            var text = ReadAttribute(elementNode, "rot");
            if (!string.IsNullOrWhiteSpace(text))
            {
                flag4 = text == "cw";
            }
            // A curve without a direction is rejected before the endpoints are checked, so it
            // gives only the direction message.
            if (flag4 == null && flag2)
            {
                Drawing.WriteLine(elementId + ", puuttuu kiertosuunta.");
                return null;
            }
            if (point2d == null || point2d2 == null)
            {
                Drawing.WriteLine(elementId + ", puuttuu päätepiste.");
                return null;
            }
            if (flag)
            {
                alignmentElement = new AlignmentElement(point2d.Value, point2d2.Value);
            }
            else if (flag2)
            {
                // A curve needs both a radius and a Center point. When either is missing, the
                // message is written and null is returned through the later check.
                var num = ReadDouble(ReadAttribute(elementNode, "radius"));
                if (num != null && point2d3 != null)
                {
                    alignmentElement = new AlignmentElement(point2d.Value, point2d2.Value, point2d3,
                        num.Value, flag4.Value);
                }
                else
                {
                    Drawing.WriteLine(elementId + ", kaarielementti jolta puuttuu säde.");
                }
            }
            else if (flag3)
            {
                var s = ReadAttribute(elementNode, "spiType");
                // An unsupported spiral type is reported, yet the element is still created with
                // GeometryType.Unknown and returned.
                var type = AlignmentElement.GeometryType.Unknown;
                if (s == "clothoid")
                {
                    type = AlignmentElement.GeometryType.Clothoid;
                }
                else if (s == "biquadraticParabola")
                {
                    type = AlignmentElement.GeometryType.BiquadraticParabola;
                }
                else
                {
                    Drawing.WriteLine(elementId + ", siirtymäkaari tyyppiä '" + s + "', ei tuettu.");
                }
                alignmentElement = new AlignmentElement(point2d.Value, point2d2.Value, point2d4.Value, type);
            }
            else
            {
                Drawing.WriteLine(elementId + ", tuntematon elementtityyppi : " + elementNode.LocalName);
            }
            if (alignmentElement == null)
            {
                return null;
            }
            // The element's own name is read after construction, and an IM_switch feature, when
            // present, fills IMInfo.
            alignmentElement.Name = ReadAttribute(elementNode, "name");
            var element = FindInfraModelFeature(elementNode, "IM_switch", nsmgr);
            if (element != null)
            {
                alignmentElement.IMInfo.SetFromXmlNode(element);
            }
            return alignmentElement;
        }

        /// <summary>
        /// Finds every XML element that parses equal to dwgElement, writes its name, and replaces
        /// its IM feature of the same type with one built from dwgElement.IMInfo. Returns true if
        /// at least one feature was written. An element without IM attributes is never written.
        /// </summary>
        internal bool UpdateAlignmentElement(AlignmentElement dwgElement)
        {
            if (!isLoaded)
            {
                return false;
            }
            var nodeList = doc.DocumentElement.SelectNodes("lx:Alignments/lx:Alignment/lx:CoordGeom", nsmgr);
            if (nodeList.Count == 0)
            {
                Drawing.WriteLine("Tiedostosta ei löytynyt linjageometrioita.");
                return false;
            }
            if (!dwgElement.IMInfo.Attributes.Any())
            {
                return false;
            }
            var result = false;
            foreach (XmlNode xmlNode in nodeList)
            {
                // The parent Alignment's name is used only in messages. The null-conditional chain
                // leaves it null when the attribute is missing.
                string text = xmlNode.ParentNode.Attributes?.GetNamedItem("name")?.Value;
                int num = 1;
                foreach (XmlNode xmlNode2 in xmlNode)
                {
                    string arg = "Linja " + text + ", elementti " + num.ToString();
                    AlignmentElement alignmentElement = ReadAlignmentElement(xmlNode2, arg);
                    // The counter advances before the match test, so the next element gets the
                    // next number whatever happens here.
                    num++;
                    // Every matching element is updated; the loop does not stop at the first
                    // match.
                    if (alignmentElement != null && alignmentElement.Equals(dwgElement))
                    {
                        if (!string.IsNullOrWhiteSpace(dwgElement.Name))
                        {
                            AddAttribute(xmlNode2, "name", dwgElement.Name, true);
                        }
                        // Old features whose code equals the type name are collected first and
                        // removed afterwards, so the list being enumerated is not changed inside
                        // its own loop. Removing them keeps repeated updates from piling up
                        // duplicate features.
                        var list = new List<XmlNode>();
                        foreach (XmlNode xmlNode3 in xmlNode2.SelectNodes("lx:Feature", nsmgr))
                        {
                            if (xmlNode3.GetCode() == dwgElement.IMInfo.TypeName)
                            {
                                list.Add(xmlNode3);
                            }
                        }
                        foreach (XmlNode node in list)
                        {
                            xmlNode2.RemoveChild(node);
                        }
                        var xmlNode4 = AddIMFeatureNode(xmlNode2, dwgElement.IMInfo.TypeName);
                        // When no feature node is created, no properties are written and this
                        // element does not set the result.
                        if (xmlNode4 != null)
                        {
                            foreach (var keyValuePair in dwgElement.IMInfo.Attributes)
                            {
                                AddIMPropertyNode(xmlNode4, keyValuePair.Key, keyValuePair.Value);
                            }
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each surface to its own file next to the input, using a skeleton document that
        /// keeps only the header elements. Returns the names of the surfaces written; a failed
        /// write is reported and the loop goes on.
        /// </summary>
        internal List<string> ExtractSurfacesToSeparateFiles()
        {
            var list = new List<string>();
            if (!isLoaded)
            {
                return list;
            }
            var documentElement = doc.DocumentElement;
            var nodeList = documentElement.SelectNodes("lx:Surfaces", nsmgr);
            if (nodeList.Count == 0)
            {
                Drawing.WriteLine("Tiedostossa ei ollut yhtään pintaa.");
                return list;
            }

            // Clone is deep, so the pruning below works on a copy and the loaded document is left
            // as it was.
            var exportSurface = documentElement.Clone();
            // Only these header children survive in the skeleton; every other top-level child is
            // removed from the copy.
            string[] array = {"Project", "Application", "FeatureDictionary", "Units", "CoordinateSystem"};
            var list2 = new List<XmlNode>();
            // Nodes are collected first and removed in a second loop, so ChildNodes is not
            // modified while it is being enumerated.
            foreach (XmlNode item in exportSurface.ChildNodes)
            {
                if (!array.Contains(item.LocalName))
                {
                    list2.Add(item);
                }
            }
            foreach (var node in list2)
            {
                exportSurface.RemoveChild(node);
            }
            var xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null));
            var newChild = xmlDocument.ImportNode(exportSurface, true);
            xmlDocument.AppendChild(newChild);
            var directoryName = Path.GetDirectoryName(InputFilePath);
            foreach (XmlNode xmlNode in nodeList)
            {
                if (xmlNode.HasChildNodes)
                {
                    var s = ReadAttribute(xmlNode, "name");
                    // A shallow import copies the Surfaces group element and its attributes
                    // without its children, so each file gets only the one surface appended below.
                    var xmlNode3 = xmlDocument.ImportNode(xmlNode.Clone(), false);
                    newChild.AppendChild(xmlNode3);
                    foreach (XmlNode xmlNode4 in xmlNode)
                    {
                        var s2 = ReadAttribute(xmlNode4, "name");
                        var xmlNode5 = xmlDocument.ImportNode(xmlNode4.Clone(), true);
                        xmlNode3.AppendChild(xmlNode5);
                        // The file name is the group name followed by the child name: group "A"
                        // with surface "B" gives "AB.xml". A missing name adds nothing, because
                        // concatenating null gives an empty string.
                        var text = Path.Combine(directoryName, s + s2 + ".xml");
                        try
                        {
                            // Names taken from the file could contain separators or "..". A path
                            // that resolves outside the input folder is not written, and a message
                            // is shown instead.
                            if (IsInDirectory(directoryName, text))
                            {
                                xmlDocument.Save(text);
                                list.Add(s2);
                                Drawing.WriteLine("Pinta " + s2 + " kirjoitettiin tiedostoon " + text);
                            }
                            else
                            {
                                Drawing.WriteLine("Tiedoston " + text + " kirjoitus ei onnistunut : polku ei ole kansiossa " + directoryName);
                            }
                        }
                        catch (Exception ex)
                        {
                            Drawing.WriteLine("Tiedoston " + text + " kirjoitus ei onnistunut : " + ex.Message);
                        }
                        // The surface is removed again, so the next file written from the same
                        // skeleton holds only the next surface.
                        xmlNode3.RemoveChild(xmlNode5);
                    }
                    newChild.RemoveChild(xmlNode3);
                }
            }
            return list;
        }

        /// <summary>
        /// Compares full paths case-insensitively. The trailing separator stops a folder "data"
        /// from matching a file under "data2". An empty directory means the current directory.
        /// </summary>
        private static bool IsInDirectory(string directory, string filePath)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            var full = Path.GetFullPath(filePath);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Every Surface under a Surfaces group is read. Each is reported as read or failed by its
        /// name attribute, and a surface that fails is left out of the list.
        /// </summary>
        internal List<Surface> ReadSurfaces(bool readPoints, double checkTolerance = 0.0)
        {
            var list = new List<Surface>();
            if (!isLoaded)
            {
                return list;
            }
            var documentElement = doc.DocumentElement;
            var expr = "lx:Surfaces/lx:Surface";
            var nodeList = documentElement.SelectNodes(expr, nsmgr);
            if (nodeList.Count == 0)
            {
                Drawing.WriteLine("Tiedostossa ei ollut yhtään pintaa.");
            }
            foreach (XmlNode xmlNode in nodeList)
            {
                var surfaceName = ReadAttribute(xmlNode, "name");
                // checkTolerance is only passed on to Surface.AddPoint, and only matters when
                // readPoints is true.
                var surface = ReadSurface(xmlNode, readPoints, checkTolerance);
                if (surface != null)
                {
                    list.Add(surface);
                    Drawing.WriteLine("Pinta '{0}' luettu.", surfaceName);
                }
                else
                {
                    Drawing.WriteLine("Pinnan '{0}' luku tiedostosta ei onnistunut.", surfaceName);
                }
            }
            return list;
        }

        /// <summary>
        /// Triangles come from Definition/Faces/F. Any F that does not parse, or parses but is not
        /// valid, is counted and reported as a single total.
        /// </summary>
        internal Surface ReadSurface(XmlNode surfaceNode, bool readPoints, double checkTolerance)
        {
            var surface = new Surface();
            surface.Name = ReadAttribute(surfaceNode, "name");
            var ic = new InfraCoding();
            if (ic.ReadFrom(surfaceNode, nsmgr))
            {
                surface.InfraCode = ic.InfraCode;
            }

            int num = 0;
            var expr = "lx:Definition/lx:Faces/lx:F";
            var nodeList = surfaceNode.SelectNodes(expr, nsmgr);
            foreach (XmlNode xmlNode in nodeList)
            {
                var triangle = new Triangle();
                if (xmlNode != null)
                {
                    if (triangle.Read(xmlNode.InnerText) && triangle.IsValid)
                    {
                        surface.Triangles.Add(triangle);
                        continue;
                    }
                }
                num++;
            }
            if (num != 0)
            {
                Drawing.WriteLine("Hylättiin {0} virheellistä kolmiota.", num);
            }
            // Points are read only on request. The first attribute's value is used as the point id
            // by position, not by its name.
            if (readPoints)
            {
                string expr2 = "lx:Definition/lx:Pnts/lx:P";
                foreach (XmlNode xmlNode2 in surfaceNode.SelectNodes(expr2, nsmgr))
                {
                    if (xmlNode2.Attributes.Count >= 1 && xmlNode2 != null)
                    {
                        surface.AddPoint(xmlNode2.Attributes[0].Value, xmlNode2.InnerText, checkTolerance);
                    }
                }
            }
            // A surface with no valid triangles gives null even if it has points.
            if (surface.NumTriangles == 0)
            {
                return null;
            }
            return surface;
        }

        /// <summary>
        /// Refreshes the header elements in place, creating any that are missing. It does not check
        /// isLoaded, only that a root element exists.
        /// </summary>
        internal void WriteHeaders()
        {
            var documentElement = doc.DocumentElement;
            if (documentElement == null)
            {
                return;
            }
            WriteFileInfo(documentElement);
            WriteUnits(documentElement);
            WriteCoordinateSystem(documentElement);
            WriteProjectSettings(documentElement);
            WriteApplication(documentElement);
        }
        /// <summary>
        /// The escaped colons are literal. An unescaped ':' in a custom format would be replaced by
        /// the current culture's time separator.
        /// </summary>
        void WriteFileInfo(XmlNode rootNode)
        {
            var now = DateTime.Now;
            AddAttribute(rootNode, "date", now.ToString("yyyy-MM-dd"));
            AddAttribute(rootNode, "time", now.ToString("HH\\:mm\\:ss"));
        }

        /// <summary>
        /// Reuses existing Units and Metric elements and sets the metric unit names on the Metric
        /// element.
        /// </summary>
        void WriteUnits(XmlNode parentNode)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:Units", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, "Units");
            }
            var xmlNode2 = xmlNode.SelectSingleNode("lx:Metric", nsmgr);
            if (xmlNode2 == null)
            {
                xmlNode2 = AddNode(xmlNode, "Metric");
            }
            AddAttribute(xmlNode2, "areaUnit", "squareMeter", false);
            AddAttribute(xmlNode2, "linearUnit", "meter");
            AddAttribute(xmlNode2, "volumeUnit", "cubicMeter", false);
            AddAttribute(xmlNode2, "temperatureUnit", "celsius", false);
            AddAttribute(xmlNode2, "pressureUnit", "mmHG", false);
            AddAttribute(xmlNode2, "diameterUnit", "meter", false);
            AddAttribute(xmlNode2, "widthUnit", "meter", false);
            AddAttribute(xmlNode2, "heightUnit", "meter", false);
            AddAttribute(xmlNode2, "velocityUnit", "metersPerSecond", false);
            AddAttribute(xmlNode2, "angularUnit", "radians", false);
            AddAttribute(xmlNode2, "directionUnit", "radians", false);
            AddAttribute(xmlNode2, "elevationUnit", "meter");
        }

        /// <summary>
        /// Coordinate system names and the EPSG code come from Settings. The horizontal name is
        /// written only when one is configured.
        /// </summary>
        void WriteCoordinateSystem(XmlNode parentNode)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:CoordinateSystem", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, "CoordinateSystem");
            }
            AddAttribute(xmlNode, "name", Settings.CsEpsgName, false);
            AddAttribute(xmlNode, "epsgCode", Settings.CsEpsgCode, false);
            if (!string.IsNullOrWhiteSpace(Settings.CsHorizontalName))
            {
                AddAttribute(xmlNode, "horizontalCoordinateSystemName", Settings.CsHorizontalName, false);
            }
            AddAttribute(xmlNode, "rotationAngle", "0", false);
            AddAttribute(xmlNode, "verticalCoordinateSystemName", Settings.CsVerticalName, false);
        }

        internal void WriteProjectSettings(XmlNode parentNode)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:Project", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, "Project");
            }
            AddAttribute(xmlNode, "name", Settings.ProjectName, false);
            AddAttribute(xmlNode, "desc", Settings.ProjectDesc, false);
        }

        /// <summary>
        /// The version falls back to "20" when the setting is null. The timestamp uses a literal
        /// 'T' between date and time and the same colon escaping as WriteFileInfo.
        /// </summary>
        void WriteApplication(XmlNode parentNode)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:Application", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, "Application", false);
            }
            AddAttribute(xmlNode, "name", "Finnish Value Pack", false);
            AddAttribute(xmlNode, "desc", "Finnish Value Pack", false);
            AddAttribute(xmlNode, "manufacturer", "Dalremex Oy", false);
            var text = Settings.GARNOTROVersion;
            if (text == null)
            {
                text = "20";
            }
            AddAttribute(xmlNode, "version", text, false);
            AddAttribute(xmlNode, "manufacturerURL", "www.dalremex.fi", false);
            AddAttribute(xmlNode, "timeStamp", DateTime.Now.ToString("yyyy-MM-ddTHH\\:mm\\:ss"), true);
            WriteAuthor(xmlNode);
        }

        /// <summary>
        /// The author details are copied from Settings into an Author element under Application,
        /// which is created when missing.
        /// </summary>
        void WriteAuthor(XmlNode parentNode)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:Author", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, "Author");
            }
            AddAttribute(xmlNode, "createdBy", Settings.CreatedByName, false);
            AddAttribute(xmlNode, "createdByEmail", Settings.CreatedByEmail, false);
            AddAttribute(xmlNode, "company", Settings.CreatedByCompany, false);
            AddAttribute(xmlNode, "companyURL", Settings.CreatedByCompanyUrl, false);
        }

        /// <summary>
        /// Top-level children are matched by qualified Name, so only unprefixed "Roadways" and
        /// "PlanFeatures" elements are read. Each Roadway under Roadways and the PlanFeatures group
        /// are passed to the helper. The unknown codes and the count of empty codes are reported
        /// once, after everything has been read.
        /// </summary>
        internal List<PlanFeature> ReadPlanFeatures()
        {
            var list = new List<PlanFeature>();
            var hashSet = new HashSet<string>();
            var featureNodeWithoutTunnusId = 0;
            var documentElement = doc.DocumentElement;
            if (documentElement == null)
            {
                return list;
            }
            foreach (XmlNode xmlNode in documentElement.ChildNodes)
            {
                if (xmlNode.Name == "Roadways")
                {
                    foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                    {
                        ReadPlanFeatures(xmlNode2, list, hashSet, ref featureNodeWithoutTunnusId);
                    }
                }
                else if (xmlNode.Name == "PlanFeatures")
                {
                    ReadPlanFeatures(xmlNode, list, hashSet, ref featureNodeWithoutTunnusId);
                }
            }
            if (featureNodeWithoutTunnusId > 0)
            {
                Drawing.WriteLine("Kohteita joilla tyhjä InfraCoding " + featureNodeWithoutTunnusId.ToString() + " kpl.");
            }
            // A HashSet keeps each unknown code once, however many features use it.
            if (hashSet.Count != 0)
            {
                Drawing.WriteLine("Tuntemattomat InfraCoding-koodit : " + string.Join(" ", hashSet));
            }
            return list;
        }

        /// <summary>
        /// Gives each feature the proprietary code "M00000" unless ImMappingsIn knows its
        /// InfraCode. Example: a mapping line "ABC 123" makes InfraCode "123" map to "ABC", with
        /// the description looked up under "ABC". Unknown codes are collected, and empty codes are
        /// counted.
        /// </summary>
        void ReadPlanFeatures(XmlNode parentNode, List<PlanFeature> planFeatures,
            HashSet<string> unknownInfraCodes, ref int emptyCodeCnt)
        {
            if (parentNode == null)
            {
                return;
            }
            foreach (XmlNode xmlNode in parentNode.ChildNodes)
            {
                var planFeature = ReadPlanFeature(xmlNode);
                if (planFeature != null)
                {
                    planFeature.ProprietaryCode = "M00000";
                    if (string.IsNullOrWhiteSpace(planFeature.IMInfo.InfraCode))
                    {
                        emptyCodeCnt++;
                    }
                    else
                    {
                        if (ImMappingsIn.TryGetValue(planFeature.IMInfo.InfraCode, out var text))
                        {
                            planFeature.ProprietaryCode = text;
                            if (layerDescriptions.TryGetValue(text, out var desc))
                            {
                                planFeature.ProprietaryCodeDesc = desc;
                            }
                        }
                        else
                        {
                            unknownInfraCodes.Add(planFeature.IMInfo.InfraCode);
                        }
                    }
                    planFeatures.Add(planFeature);
                }
            }
        }

        /// <summary>
        /// Returns null only for a null node, so a child with none of the expected elements still
        /// becomes an empty PlanFeature.
        /// </summary>
        PlanFeature ReadPlanFeature(XmlNode planFeatureNode)
        {
            if (planFeatureNode == null)
            {
                return null;
            }
            var planFeature = new PlanFeature();
            foreach (XmlNode xmlNode in planFeatureNode.ChildNodes)
            {
                if (xmlNode.Name == "Location")
                {
                    planFeature.Position = ReadPt(xmlNode.InnerText);
                }
                else if (xmlNode.Name == "CoordGeom")
                {
                    // A missing PntList3D gives null text. When ReadPts returns null, the points
                    // keep their default and a message is written.
                    var text = xmlNode.SelectSingleNode("lx:IrregularLine/lx:PntList3D", nsmgr)?.InnerText;
                    var list = ReadPts(text);
                    if (list != null)
                    {
                        planFeature.Points = list;
                    }
                    else
                    {
                        Drawing.WriteLine("Virhe PlanFeature-elementin koordinaattien luvussa (CoordGeom).");
                    }
                }
                else if (xmlNode.Name == "Feature")
                {
                    var s = ReadAttribute(xmlNode, "code");
                    // IM_coding supplies the InfraCode from its "infraCoding" property. Any other
                    // code starting with "IM_" fills IMInfo instead.
                    if (s == "IM_coding")
                    {
                        foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                        {
                            if (ReadAttribute(xmlNode2, "label") == "infraCoding")
                            {
                                planFeature.IMInfo.InfraCode = ReadAttribute(xmlNode2, "value");
                            }
                        }
                    }
                    else if (s.StartsWith("IM_"))
                    {
                        planFeature.IMInfo.SetFromXmlNode(xmlNode);
                    }
                }
            }
            return planFeature;
        }

        /// <summary>
        /// Appends every feature under a new Roadway or the PlanFeatures group, depending on
        /// Settings.UseRoadway, and counts them in numfeaturesWritten. Returns false only when
        /// nothing is loaded; an empty list gives true and changes nothing.
        /// </summary>
        internal bool WritePlanFeatures(List<PlanFeature> planFeatures, out int numfeaturesWritten)
        {
            numfeaturesWritten = 0;
            if (!isLoaded)
            {
                return false;
            }
            if (planFeatures.Count == 0)
            {
                return true;
            }
            var documentElement = doc.DocumentElement;
            XmlNode parentNode;
            if (Settings.UseRoadway)
            {
                // Each call in Roadway mode adds another Roadway, so writing twice leaves two
                // groups.
                var node = GetNode(documentElement, "Roadways");
                parentNode = AddNode(node, "Roadway");
                AddAttribute(parentNode, "name", Settings.RoadwayName, false);
                AddAttribute(parentNode, "alignmentRefs", Settings.AlignmentRefs, false);
                AddAttribute(parentNode, "desc", Settings.RoadwayDesc, false);
            }
            else
            {
                parentNode = GetNode(documentElement, "PlanFeatures");
                AddAttribute(parentNode, "name", Settings.PlanFeaturesName, false);
            }
            foreach (var planFeature in planFeatures)
            {
                var xmlNode2 = AddNode(parentNode, "PlanFeature");
                AddAttribute(xmlNode2, "name", planFeature.Name, false);
                AddAttribute(xmlNode2, "desc", planFeature.Desc, false);
                if (planFeature.Position != null)
                {
                    AddNode(xmlNode2, "Location").InnerText = WritePt(planFeature.Position.Value);
                }
                if (planFeature.Points.Count != 0)
                {
                    // A line feature gets an IrregularLine whose Start and End repeat its first
                    // and last points. All points go into PntList3D separated by single spaces,
                    // with the trailing space trimmed.
                    var xmlNode3 = AddNode(xmlNode2, "CoordGeom");
                    var xmlNode4 = AddNode(xmlNode3, "IrregularLine");
                    AddNode(xmlNode4, "Start").InnerText = WritePt(planFeature.Points.First());
                    AddNode(xmlNode4, "End").InnerText = WritePt(planFeature.Points.Last());
                    var xmlNode5 = AddNode(xmlNode4, "PntList3D");
                    var text = "";
                    foreach (var point in planFeature.Points)
                    {
                        text = text + WritePt(point) + " ";
                    }
                    xmlNode5.InnerText = text.TrimEnd();
                }
                // The IM feature is written only outside IM3 mode and only when the feature has a
                // non-zero IM type.
                if (!Settings.IsIM3 && planFeature.IMInfo.Type != 0)
                {
                    var xmlNode6 = AddIMFeatureNode(xmlNode2, planFeature.IMInfo.TypeName);
                    foreach (var keyValuePair in planFeature.IMInfo.Attributes)
                    {
                        AddIMPropertyNode(xmlNode6, keyValuePair.Key, keyValuePair.Value);
                    }
                }
                // When the feature has no InfraCode, the code comes from ImMappingsOut by
                // proprietary code. TryGetValue sets its out value to null when the key is
                // missing, and the same holds for the ImCodings lookup. Example: empty InfraCode,
                // proprietary "ABC", ImMappingsOut["ABC"] = "123" and ImCodings["123"] = "X" give
                // InfraCoding("123", "X", "ABC", description).
                var source = planFeature.IMInfo.InfraCode;
                var text2 = source;
                if (string.IsNullOrWhiteSpace(source))
                {
                    ImMappingsOut.TryGetValue(planFeature.ProprietaryCode, out source);
                }
                if (!string.IsNullOrWhiteSpace(source))
                {
                    ImCodings.TryGetValue(source, out text2);
                }
                // The layer description falls back to the proprietary code itself.
                if (!layerDescriptions.TryGetValue(planFeature.ProprietaryCode, out var desc))
                {
                    desc = planFeature.ProprietaryCode;
                }
                var ic = new InfraCoding(source, text2, planFeature.ProprietaryCode, desc);
                ic.UpdateInfraDesc();
                ic.WriteTo(xmlNode2);
                numfeaturesWritten++;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty dictionary when no AutoCAD document is active. The file is searched on
        /// the AutoCAD support path first; lookup errors are ignored and Settings supplies a
        /// fallback path. Keys repeated in the file keep the last value.
        /// </summary>
        internal static Dictionary<string, string> ReadMappingFile(string mappingFileName,
            string delimiter, bool isReversed = false)
        {
            bool flag = mappingFileName.ToLower() == "vidtasot.txt";
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return dictionary;
            }
            string text = null;
            try
            {
                text = HostApplicationServices.Current.FindFile(mappingFileName, null, FindFileHint.Default);
            }
            catch
            {
            }
            if (text == null)
            {
                text = (flag ? Settings.GetLibFilePath(mappingFileName) : Settings.GetSchemaFilePath(mappingFileName));
            }
            try
            {
                var num = 0;
                string text4;
                // Mapping files are read as Windows-1252 text.
                var streamReader = new StreamReader(text, Encoding.GetEncoding(1252));
                while ((text4 = streamReader.ReadLine()) != null)
                {
                    // Lines shorter than three characters and comment lines starting with ';', '#'
                    // or "//" are skipped. For the layer description file, a line must also match
                    // the wildcard pattern, where '#' stands for a digit, '?' for one character
                    // and '*' for any run.
                    if (text4.Length >= 3 && !text4.StartsWith(";") && !text4.StartsWith("#") &&
                        !text4.StartsWith("//") && (!flag || Utils.WcMatchEx(text4, "##### ?*", false)))
                    {
                        if (string.IsNullOrEmpty(delimiter))
                        {
                            // With no delimiter, whole lines are stored under running numbers "0",
                            // "1", … counted over the accepted lines only.
                            dictionary[(num++).ToString()] = text4;
                        }
                        else
                        {
                            // Every character of the delimiter splits, and empty entries are
                            // dropped, so repeated spaces count as one. Lines with fewer than two
                            // parts are ignored.
                            var array = text4.Split(delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            if (array.Length >= 2)
                            {
                                var text5 = array[0];
                                if (flag)
                                {
                                    text5 = "M" + text5;
                                }
                                // For the layer description file the value is the text after the
                                // first five characters: "12345 Road edge" gives key "M12345" and
                                // value "Road edge".
                                var value = flag ? text4.Substring(5).TrimStart() : array[1];
                                if (isReversed)
                                {
                                    dictionary[value] = text5;
                                }
                                else
                                {
                                    dictionary[text5] = value;
                                }
                            }
                        }
                    }
                }
                streamReader.Close();
            }
            catch (Exception ex)
            {
                // The message shows the resolved path, and the entries read before the error are
                // still returned.
                Drawing.WriteLine("Virhe tiedoston " + text + " luvussa :\n" + ex.Message);
                return dictionary;
            }
            return dictionary;
        }

        /// <summary>
        /// Rewrites the points and faces of the first surface definition from surface. Returns
        /// false when nothing is loaded. A surface without triangles returns true and changes
        /// nothing.
        /// </summary>
        internal bool WriteSurface(Surface surface)
        {
            if (!isLoaded)
            {
                return false;
            }
            if (surface.NumTriangles == 0)
            {
                return true;
            }
            var documentElement = doc.DocumentElement;
            var xmlNode = CreateSurfaceNode(surface);
            var xpath = "lx:Surfaces/lx:Surface/lx:Definition";
            // Definition is looked up only under the document's first Surface. If it is absent, it
            // is created under the node CreateSurfaceNode returned.
            var xmlNode2 = documentElement.SelectSingleNode(xpath, nsmgr);
            if (xmlNode2 == null)
            {
                xmlNode2 = AddNode(xmlNode, "Definition", true);
            }
            var attributes = xmlNode2.Attributes;
            // The default attributes are added only when absent, so existing values are kept until
            // the points below overwrite elevMin and elevMax.
            if (attributes.GetNamedItem("surfType") == null)
            {
                AddAttribute(xmlNode2, "surfType", "TIN", false);
            }
            if (attributes.GetNamedItem("elevMin") == null)
            {
                AddAttribute(xmlNode2, "elevMin", "0.0", false);
            }
            if (attributes.GetNamedItem("elevMax") == null)
            {
                AddAttribute(xmlNode2, "elevMax", "0.0", false);
            }
            if (surface.NumPoints != 0)
            {
                var points = surface.Points;
                // The sentinels make the first point replace both bounds. Z values 12.5, 10.0 and
                // 14.25 give elevMin "10.000000" and elevMax "14.250000".
                var num = 1e+30;
                var num2 = -1e+30;
                // Pnts is emptied and refilled, so points from the file that the surface no longer
                // holds disappear.
                var parent = CreateOrClearNode(xmlNode2, "Pnts");
                using (var enumerator = points.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var keyValuePair = enumerator.Current;
                        var xmlElement = doc.CreateElement("P", doc.DocumentElement.NamespaceURI);
                        AddAttribute(xmlElement, "id", keyValuePair.Key.ToString(), false);
                        var value = keyValuePair.Value;
                        // Points are written Y then X then Z, which is the northing-first order
                        // the file uses. The F6 format uses the invariant culture, like elevMin
                        // and elevMax.
                        xmlElement.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6}", value.Y, value.X, value.Z);
                        parent.AppendChild(xmlElement);
                        if (value.Z < num)
                        {
                            num = value.Z;
                        }
                        if (value.Z > num2)
                        {
                            num2 = value.Z;
                        }
                    }
                }
                if (points.Count != 0)
                {
                    // Only the existing elevMin and elevMax attributes are changed; the checks
                    // above made sure both exist.
                    foreach (XmlAttribute item in xmlNode2.Attributes)
                    {
                        if (item.Name == "elevMin")
                        {
                            item.Value = num.ToString("F6", CultureInfo.InvariantCulture);
                        }
                        else if (item.Name == "elevMax")
                        {
                            item.Value = num2.ToString("F6", CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            if (surface.NumTriangles > 0)
            {
                var triangles = surface.Triangles;
                // Faces is cleared and refilled, with one F element per triangle holding the
                // triangle's own text form.
                var parent2 = CreateOrClearNode(xmlNode2, "Faces");
                using (var enumerator3 = triangles.GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        var triangle = enumerator3.Current;
                        var xmlElement2 = doc.CreateElement("F", doc.DocumentElement.NamespaceURI);
                        xmlElement2.InnerText = triangle.ToString();
                        parent2.AppendChild(xmlElement2);
                    }
                }
            }
            // A coding feature built from Settings is added only when the search finds none and a
            // new file is being written.
            var xmlNode3 = FindInfraModelFeature(xmlNode, "IM_Coding", nsmgr);
            if (xmlNode3 == null && Settings.WriteNewFile)
            {
                xmlNode3 = AddIMFeatureNode(xmlNode, "IM_coding");
                AddIMPropertyNode(xmlNode3, Settings.SurfaceCodingSystem, Settings.SurfaceCode);
                AddIMPropertyNode(xmlNode3, Settings.SurfaceCodingSystem + "Desc", Settings.SurfaceDesc);
            }
            return true;
        }

        /// <summary>
        /// Finds or creates the document's first Surfaces group and its first Surface. In new-file
        /// mode the surface name comes from Settings, otherwise from the given surface; "Pinta" is
        /// used when that is null.
        /// </summary>
        XmlNode CreateSurfaceNode(Surface surface = null)
        {
            var documentElement = doc.DocumentElement;
            var xmlNode = documentElement.SelectSingleNode("lx:Surfaces", nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(documentElement, "Surfaces");
            }
            AddAttribute(xmlNode, "name", "Pinnat", false);
            var xmlNode2 = documentElement.SelectSingleNode("lx:Surfaces/lx:Surface", nsmgr);
            if (xmlNode2 == null)
            {
                xmlNode2 = AddNode(xmlNode, "Surface");
            }
            AddAttribute(xmlNode2, "name", (Settings.WriteNewFile ? Settings.SurfaceName : surface?.Name) ?? "Pinta", false);
            return xmlNode2;
        }

        /// <summary>
        /// XmlElement.RemoveAll drops the attributes as well as the children, so a reused node
        /// comes back bare, the same as a new one.
        /// </summary>
        XmlNode CreateOrClearNode(XmlNode parentNode, string name)
        {
            var xmlNode = parentNode.SelectSingleNode("lx:" + name, nsmgr);
            if (xmlNode == null)
            {
                xmlNode = AddNode(parentNode, name);
            }
            else
            {
                xmlNode.RemoveAll();
            }
            return xmlNode;
        }

        /// <summary>
        /// Breaklines under any surface's SourceData become StringLines with their name and coding.
        /// A breakline is kept only when it has a PntList3D whose points StringLine.ReadPoints
        /// accepts.
        /// </summary>
        internal StringLines ReadSourceDataLines()
        {
            var stringLines = new StringLines();
            if (!isLoaded)
            {
                return stringLines;
            }
            var documentElement = doc.DocumentElement;
            var expr = "lx:Surfaces/lx:Surface/lx:SourceData/lx:Breaklines/lx:Breakline";
            foreach (XmlNode xmlNode in documentElement.SelectNodes(expr, nsmgr))
            {
                var stringLine = new StringLine();
                stringLine.AlignmentName = ReadAttribute(xmlNode, "name");
                var ic = new InfraCoding();
                if (ic.ReadFrom(xmlNode, nsmgr))
                {
                    stringLine.InfraCode = ic.InfraCode;
                    stringLine.IsCenterline = ic.IsCenterline;
                }
                var xmlNode2 = xmlNode.SelectSingleNode("lx:PntList3D", nsmgr);
                if (xmlNode2 != null && stringLine.ReadPoints(xmlNode2.InnerText))
                {
                    stringLines.Lines.Add(stringLine);
                }
            }
            return stringLines;
        }

        /// <summary>
        /// Each SourceData element stays in place but loses all its children and attributes.
        /// </summary>
        internal void RemoveSurfaceSourceData()
        {
            foreach (XmlNode xmlNode in doc.DocumentElement.SelectNodes(
                "lx:Surfaces/lx:Surface/lx:SourceData", nsmgr))
            {
                xmlNode.RemoveAll();
            }
        }

        /// <summary>
        /// Only children named exactly "Feature" are kept, so Definition, SourceData and the rest
        /// go while the Surface element and its coding remain.
        /// </summary>
        internal void ClearSurfaces()
        {
            foreach (XmlNode xmlNode in doc.DocumentElement.SelectNodes("lx:Surfaces/lx:Surface", nsmgr))
            {
                var list = new List<XmlNode>();
                foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                {
                    if (xmlNode2.Name != "Feature")
                    {
                        list.Add(xmlNode2);
                    }
                }
                foreach (var oldChild in list)
                {
                    oldChild.ParentNode.RemoveChild(oldChild);
                }
            }
        }

        /// <summary>
        /// Works on the first Alignments group only. Any Alignment with an IrregularLine in a
        /// CoordGeom is removed whole, including its other geometry. The group's
        /// IM_stringlineLayers feature is removed as well.
        /// </summary>
        internal void RemoveIrregularLines()
        {
            var expr = "lx:Alignments";
            var xmlNode = doc.DocumentElement.SelectSingleNode(expr, nsmgr);
            var expr2 = "lx:Alignment/lx:CoordGeom/lx:IrregularLine";
            var toRemove = new List<XmlNode>();
            foreach (XmlNode xmlNode2 in xmlNode.SelectNodes(expr2, nsmgr))
            {
                var parentNode = xmlNode2.ParentNode.ParentNode;
                // Several IrregularLines can share one Alignment, so each Alignment is listed once
                // and removed once.
                if (!toRemove.Contains(parentNode))
                {
                    toRemove.Add(parentNode);
                }
            }
            foreach (var parentNode in toRemove)
            {
                xmlNode.RemoveChild(parentNode);
            }
            var xmlNode3 = FindInfraModelFeature(xmlNode, "IM_stringlineLayers", nsmgr);
            if (xmlNode3 != null)
            {
                xmlNode.RemoveChild(xmlNode3);
            }
        }

        /// <summary>
        /// Writes string lines either as alignments or as surface breaklines, depending on
        /// Settings.ExportLinesAsSourceData, and then records the layer list in an
        /// IM_stringlineLayers feature. Returns false only when nothing is loaded. A line that
        /// throws is reported and skipped, and only lines that AddToXml accepts are counted.
        /// </summary>
        internal bool WriteLines(StringLines lines, out int numLineswWritten, bool surfacesWrittenToFile)
        {
            numLineswWritten = 0;
            if (!isLoaded)
            {
                return false;
            }
            if (lines.Lines.Count == 0)
            {
                return true;
            }
            // When the existing file is edited, old source data is removed before new lines are
            // written, whether they go in as breaklines or are to be erased.
            if (!Settings.WriteNewFile)
            {
                if (Settings.ExportLinesAsSourceData || Settings.EraseSourceDataFromFile)
                {
                    RemoveSurfaceSourceData();
                }
            }
            var documentElement = doc.DocumentElement;
            var name = "Road";
            var name2 = "Surface";
            var ic = new InfraCoding();
            bool flag = false;
            var xmlNode = documentElement.SelectSingleNode("lx:Surfaces", nsmgr);
            if (xmlNode != null)
            {
                // The Surfaces group name becomes the name of a newly created Alignments group.
                // The first surface's name and coding are used for the layer feature.
                name = ReadAttribute(xmlNode, "name");
                var xmlNode2 = xmlNode.SelectSingleNode("lx:Surface", nsmgr);
                if (xmlNode2 != null)
                {
                    name2 = ReadAttribute(xmlNode2, "name");
                    if (ic.ReadFrom(xmlNode2, nsmgr))
                    {
                        flag = true;
                    }
                }
                // A configured surface code overrides the code read from the file.
                if (!string.IsNullOrWhiteSpace(Settings.SurfaceCode))
                {
                    ic.InfraCode = Settings.SurfaceCode;
                }
                if (!Settings.WriteNewFile && Settings.EraseSurfaceFromFile && !surfacesWrittenToFile)
                {
                    ClearSurfaces();
                }
            }
            // The default centerline name is replaced by the name of the first Alignment whose
            // coding marks it as a centerline.
            var name3 = "centerline";
            string expr = "lx:Alignments";
            var xmlNode3 = documentElement.SelectSingleNode(expr, nsmgr);
            if (xmlNode3 == null)
            {
                if (!Settings.ExportLinesAsSourceData)
                {
                    xmlNode3 = AddNode(documentElement, "Alignments");
                    AddAttribute(xmlNode3, "name", name, false);
                    AddAttribute(xmlNode3, "state", "proposed", false);
                }
            }
            else
            {
                foreach (XmlNode xmlNode4 in xmlNode3.SelectNodes("lx:Alignment", nsmgr))
                {
                    var ic2 = new InfraCoding();
                    if (ic2.ReadFrom(xmlNode4, nsmgr) && ic2.IsCenterline)
                    {
                        name3 = ReadAttribute(xmlNode4, "name");
                        break;
                    }
                }
                // Old irregular lines are removed whenever lines are written as alignments, or
                // when erasing is requested for breaklines.
                if (!Settings.ExportLinesAsSourceData || Settings.EraseIrregularLinesFromFile)
                {
                    RemoveIrregularLines();
                }
            }
            // Duplicate names are fixed before writing, because the layer feature refers to the
            // lines by name.
            lines.FixDuplicateAlignmentNames();
            var xmlNode5 = xmlNode3;
            if (Settings.ExportLinesAsSourceData)
            {
                xmlNode5 = documentElement.SelectSingleNode(
                    "lx:Surfaces/lx:Surface/lx:SourceData/lx:Breaklines", nsmgr);
                if (xmlNode5 == null)
                {
                    var xmlNode6 = documentElement.SelectSingleNode(
                        "lx:Surfaces/lx:Surface/lx:SourceData", nsmgr);
                    if (xmlNode6 == null)
                    {
                        // When no Surface exists, CreateSurfaceNode creates one to hold the
                        // SourceData.
                        var xmlNode7 = documentElement.SelectSingleNode("lx:Surfaces/lx:Surface", nsmgr) ??
                                       CreateSurfaceNode();
                        xmlNode6 = AddNode(xmlNode7, "SourceData", true);
                        // Surface coding from Settings is written only for a new file whose
                        // surface was not written separately.
                        if (Settings.WriteNewFile && !surfacesWrittenToFile)
                        {
                            var surfaceCoding = new InfraCoding(Settings.SurfaceCode, Settings.SurfaceCode, null, null);
                            surfaceCoding.UpdateInfraDesc();
                            surfaceCoding.WriteTo(xmlNode7, false);
                        }
                    }
                    xmlNode5 = AddNode(xmlNode6, "Breaklines");
                }
            }
            foreach (var stringLine in lines.Lines)
            {
                try
                {
                    // The flag tells AddToXml whether it is writing an alignment (true) or a
                    // breakline.
                    if (stringLine.AddToXml(xmlNode5, !Settings.ExportLinesAsSourceData))
                    {
                        numLineswWritten++;
                    }
                }
                catch (Exception ex)
                {
                    Drawing.WriteLine("Error writing xml, line : {0} ({1})", new object[]
                    {
                        stringLine.AlignmentName,
                        ex.Message
                    });
                }
            }
            // The layer feature is rebuilt from scratch on each call: an existing one is emptied
            // and refilled.
            if (!Settings.ExportLinesAsSourceData && lines.Lines.Count != 0)
            {
                var xpath = "IM_stringlineLayers";
                var xmlNode8 = FindInfraModelFeature(xmlNode3, xpath, nsmgr);
                if (xmlNode8 == null)
                {
                    xmlNode8 = AddNode(xmlNode3, "Feature");
                }
                else
                {
                    xmlNode8.RemoveAll();
                }
                AddIMFeatureAttributes(xmlNode8, xpath, name2);
                var xmlNode9 = AddIMFeatureNode(xmlNode8, "IM_stringlineLayer", name2);
                AddIMPropertyNode(xmlNode9, "name", name2);
                // The alignment names are joined left to right with commas: if sorting gives L2, C
                // and R2, the value is "L2,C,R2".
                var sortedLines = lines.GetLinesSorted(StringLines.SortOrder.FromLeftToRight);
                var value = string.Join(",", from s in sortedLines
                    select s.AlignmentName);
                AddIMPropertyNode(xmlNode9, "centreLine", name3);
                AddIMPropertyNode(xmlNode9, "alignments", value);
                ic.UpdateInfraDesc();
                ic.WriteTo(xmlNode9, flag);
            }
            return true;
        }
        /// <summary>
        /// A file counts as valid when its root has children and the root namespace URI contains
        /// "inframodel" or "landxml", in any case. A root with no namespace has an empty URI and
        /// fails.
        /// </summary>
        static bool IsValid(XmlDocument document)
        {
            if (document?.DocumentElement == null)
            {
                return false;
            }
            var namespaceURI = document.DocumentElement.NamespaceURI;
            return document.DocumentElement.HasChildNodes && (namespaceURI.ToLower().Contains("inframodel") ||
                namespaceURI.ToLower().Contains("landxml"));
        }

        /// <summary>
        /// Merges the top-level groups of another valid file into the loaded document, appending
        /// each child of the first matching group to the same group here, which is created when
        /// absent. numElementsAdded accumulates across calls.
        /// </summary>
        internal bool AddFile(string filePath, ref int numElementsAdded)
        {
            if (doc?.DocumentElement == null || nsmgr == null)
            {
                return false;
            }
            var xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(filePath);
                xmlDocument.Normalize();
                if (!IsValid(xmlDocument))
                {
                    Drawing.WriteLine("Tiedosto " + filePath + " ei ollut kelvollinen InfraModel- tai LandXML-siirtotiedosto.");
                    return false;
                }
                var documentElement = xmlDocument.DocumentElement;
                var documentElement2 = doc.DocumentElement;
                // The other file gets its own "lx" binding, because its namespace URI can differ
                // from the loaded one.
                var xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
                xmlNamespaceManager.AddNamespace("lx", xmlDocument.DocumentElement.NamespaceURI);
                var list = new List<string>();
                list.Add("Surfaces");
                list.Add("Alignments");
                list.Add("Roadways");
                list.Add("PipeNetworks");
                list.Add("PlanFeatures");
                list.Add("PileGroups");
                Drawing.WriteLine("Tiedosto " + filePath + " : ");
                using (var enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var text = enumerator.Current;
                        var text2 = "lx:" + text;
                        var xmlNode = documentElement.SelectSingleNode(text2, xmlNamespaceManager);
                        if (xmlNode != null)
                        {
                            var xmlNode2 = documentElement2.SelectSingleNode(text2, nsmgr) ??
                                           AddNode(documentElement2, text);
                            var num = 0;
                            foreach (XmlNode xmlNode3 in xmlNode.ChildNodes)
                            {
                                // A child that fails to import is reported and the rest still go
                                // in.
                                if (ImportNode(xmlNode2, xmlNode3))
                                {
                                    num++;
                                }
                                else
                                {
                                    Drawing.WriteLine("Kohteen " + text + " : " + xmlNode3.Name + " tuonti epäonnistui.");
                                }
                            }
                            Drawing.WriteLine("Lisättiin " + num.ToString() + " " + text + "-elementtiä.");
                            numElementsAdded += num;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the merge, but elements already imported stay in the
                // document.
                Drawing.WriteLine(ex.Message);
                return false;
            }
            return true;
        }
    }
}
