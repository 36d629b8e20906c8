/*
 * Turns a list of dynamic records into drawing inputs and reports on them. SetData sorts the
 * records by shape into points and line points, groups line points by group name, and tracks the
 * coordinate extents. Refresh runs only once data has been set. It collects the layer names the
 * data uses, checks them against the layer definitions, resolves each definition's symbol file,
 * and reports counts and missing items to an Informer while writing messages to a WPF log panel.
 * CreateLayersAndDrawing hands the collected state to a new AcadDrawer, which SaveDrawing then
 * uses, so it must be called first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Documents;
using System.Dynamic;

namespace GARNOTRO.Base
{
    public class FileDrawer
    {
        /// <summary>
        /// WriteLog appends message blocks to this panel and scrolls the wrapper; both come from
        /// SetLog.
        /// </summary>
        private StackPanel _log;
        private ScrollViewer _logWrapper;
        /// <summary>
        /// Running number of log lines; its parity picks the alternating row background.
        /// </summary>
        private int _logCount;
        /// <summary>
        /// Records from SetData. Code below reads string x and y, layer, shape, and on some records
        /// group, note and layerGroup.
        /// </summary>
        private List<ExpandoObject> _data = new List<ExpandoObject>();
        private List<ExpandoObject> _points = new List<ExpandoObject>();
        private List<ExpandoObject> _linePoints = new List<ExpandoObject>();
        /// <summary>
        /// Line points keyed by group name, in data order; consecutive entries in one list form the
        /// segments of that line.
        /// </summary>
        private Dictionary<string, List<ExpandoObject>> _lines = new Dictionary<string, List<ExpandoObject>>();
        /// <summary>
        /// FindLayerSymbols writes dwgPath and dwgMissing directly onto these definition objects,
        /// so the drawer sees them through the same list.
        /// </summary>
        private List<ExpandoObject> _layers = new List<ExpandoObject>();
        /// <summary>
        /// Distinct layer names used by the data, rebuilt on every Refresh.
        /// </summary>
        private List<string> _existingLayers = new List<string>();
        private string _symbolsFolder = "";
        private string _layersPath = "";
        private List<string> _errorLog = new List<string>();
        /// <summary>
        /// Layer group name to visibility; the preview methods treat a group absent from the
        /// dictionary as hidden.
        /// </summary>
        private Dictionary<string, bool> _filter = new Dictionary<string, bool>();
        private Informer _informer = new Informer();
        /// <summary>
        /// Lets SetSymbols store the folder before any data exists without running the checks.
        /// </summary>
        private bool _dataIsSet;
        private int _notesCount;
        /// <summary>
        /// Stays null until a record with parseable coordinates is seen, so GetExtents can return
        /// null.
        /// </summary>
        private Dictionary<string, double> _extents;
        private int _errorsCount;
        private List<string> _errors;
        private List<string> _layerErrors = new List<string>();
        /// <summary>
        /// A layer definition with this name gets its symbol resolved even when no record uses it.
        /// </summary>
        private string _defaultSymbolName = "100";
        private AcadDrawer _acadDrawer;
        private Document _drawing;

        public FileDrawer()
        {
        }

        public List<string> GetInfo(string topic)
        {
            return _informer.GetInfo(topic);
        }

        public void SetLog(StackPanel log, ScrollViewer wrapper)
        {
            _log = log;
            _logWrapper = wrapper;
        }

        public void SetSymbols(string symbolsFolder)
        {
            _symbolsFolder = symbolsFolder;
            Refresh();
        }

        public void SetLayers(List<ExpandoObject> layers)
        {
            _layers = layers;
            // The path is taken from the first definition only; an empty list or a first entry
            // without path leaves _layersPath as it was, because the exception is swallowed.
            try
            {
                dynamic obj = _layers[0];
                _layersPath = obj.path;
            }
            catch (Exception)
            {
            }
        }

        public void SetData(List<ExpandoObject> data)
        {
            _data = data;
            // Derived state is cleared so a second call does not keep points from earlier data.
            // ArrangeShapes must fill _linePoints before GroupLines reads it, and Refresh needs
            // _points for FindLayerSymbols.
            _extents = null;
            _points = new List<ExpandoObject>();
            _linePoints = new List<ExpandoObject>();
            _lines = new Dictionary<string, List<ExpandoObject>>();
            _dataIsSet = true;
            ArrangeShapes();
            GroupLines();
            Refresh();
        }

        public void SetFilter(Dictionary<string, bool> filter)
        {
            _filter = filter;
            _informer.SetFilter(filter);
        }

        public void SetErrors(List<string> errors)
        {
            _errors = errors;
            // The count is reported to the Informer only on the next Refresh.
            _errorsCount = errors.Count;
        }

        public Dictionary<string, double> GetExtents()
        {
            return _extents;
        }

        public Document CreateLayersAndDrawing(bool toNewDocument, string axes)
        {
            // Each call replaces the drawer that SaveDrawing uses. Layer names and symbol paths
            // passed on are the ones from the last Refresh.
            _acadDrawer = new AcadDrawer();
            _acadDrawer.SetLayers(_layers);
            _acadDrawer.SetExistingLayers(_existingLayers);
            _acadDrawer.SetPoints(_points);
            _acadDrawer.SetLines(_lines);
            _acadDrawer.SetFilters(_filter);
            _acadDrawer.SetExtents(_extents);
            _acadDrawer.SetAxes(axes);
            _drawing = _acadDrawer.CreateDrawing(toNewDocument);
            return _drawing;
        }

        public void SaveDrawing(string filePathAndName, Document drawing)
        {
            _acadDrawer.SaveDrawing(filePathAndName, drawing);
        }

        public void Refresh()
        {
            if (_dataIsSet)
            {
                // ListExistingLayers must come first, because the next two read _existingLayers;
                // FindLayerSymbols sets the dwgMissing flags that CheckMissingSymbols reads.
                ListExistingLayers();
                CheckMissingLayers();
                FindLayerSymbols();
                CheckMissingSymbols();
                CountNotes();
                _informer.SetCount("points", _points.Count);
                _informer.SetCount("linePoints", _linePoints.Count);
                _informer.SetCount("lines", _lines.Count);
                _informer.SetCount("notes", _notesCount);
                _informer.SetCount("errors", _errorsCount);
            }
        }

        public List<Dictionary<string, double>> GetPreviewPoints()
        {
            var cc = new List<Dictionary<string, double>>();
            foreach (dynamic item in _points)
            {
                try
                {
                    // A point whose group is absent from the filter or set to false is skipped.
                    // For example, with filter {"A": true}, a point in group "B" is left out. A
                    // missing layerGroup or an unparseable coordinate throws, and that point is
                    // dropped.
                    if (_filter.ContainsKey(item.layerGroup) && _filter[item.layerGroup] != false)
                    {
                        var c = new Dictionary<string, double>();
                        c.Add("x", double.Parse(item.x));
                        c.Add("y", double.Parse(item.y));
                        cc.Add(c);
                    }
                }
                catch (Exception)
                {
                }
            }
            return cc;
        }

        public List<Dictionary<string, double>> GetPreviewLines()
        {
            var cc = new List<Dictionary<string, double>>();
            foreach (var points in _lines)
            {
                // The try wraps the whole group, so one bad point stops that group's remaining
                // segments, while segments already added stay.
                try
                {
                    var pp = points.Value;
                    // A group of n points yields n-1 segments, and a single-point group yields
                    // none. Only the start point's group is checked against the filter.
                    for (var i = 0; i < pp.Count - 1; i++)
                    {
                        dynamic startPoint = pp[i];
                        dynamic endPoint = pp[i + 1];
                        if (_filter.ContainsKey(startPoint.layerGroup) && _filter[startPoint.layerGroup] != false)
                        {
                            var c = new Dictionary<string, double>();
                            c.Add("startX", double.Parse(startPoint.x));
                            c.Add("startY", double.Parse(startPoint.y));
                            c.Add("endX", double.Parse(endPoint.x));
                            c.Add("endY", double.Parse(endPoint.y));
                            cc.Add(c);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return cc;
        }

        public List<string> GetLayerErrors()
        {
            return _layerErrors;
        }

        private void CountNotes()
        {
            _notesCount = 0;
            foreach (dynamic item in _data)
            {
                try
                {
                    // Records without a note member throw on access and, like those with a null
                    // note, are not counted.
                    if (item.note != null)
                    {
                        _notesCount++;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void ResetLog()
        {
            _log.Children.Clear();
            _logCount = 0;
        }

        private void WriteLog(string info)
        {
            _logCount++;
            var block = new TextBlock();
            block.Text = info;
            block.TextWrapping = TextWrapping.Wrap;
            block.Padding = new Thickness(5);
            // Odd-numbered lines are white and even ones light grey, so the third line is white
            // and the fourth grey.
            var color = Color.FromRgb(255, 255, 255);
            if (_logCount % 2 == 0)
            {
                color = Color.FromRgb(239, 239, 239);
            }
            block.Background = new SolidColorBrush(color);
            // Every message is also kept in _errorLog besides being shown.
            _errorLog.Add(info);
            _log.Children.Add(block);
            // Scrolling to the full extent height keeps the newest line in view.
            _logWrapper.ScrollToVerticalOffset(_logWrapper.ExtentHeight);
        }

        private void CheckMissingSymbols()
        {
            var missing = false;
            var missingCount = 0;

            foreach (dynamic layer in _layers)
            {
                try
                {
                    // Definitions that never had dwgMissing set throw here and are skipped rather
                    // than counted.
                    if (layer.dwgMissing)
                    {
                        missing = true;
                        WriteLog("Koodin " + layer.name + " symboli " + layer.dwg + " puuttuu hakemistosta " + _symbolsFolder);
                        missingCount += 1;
                    }
                }
                catch (Exception)
                {
                }
            }
            _informer.SetMissing("symbols", missing);
            _informer.SetMissingCount("symbols", missingCount);
        }

        private void CheckMissingLayers()
        {
            _layerErrors = new List<string>();
            var missing = false;
            var missingCount = 0;
            // Checks one direction only: each layer name used in the data needs a definition of
            // the same name, and unused definitions are not reported.
            foreach (var existingName in _existingLayers)
            {
                var found = false;
                foreach (dynamic item in _layers)
                {
                    try
                    {
                        // String Equals is ordinal and case-sensitive, so "abc" does not match
                        // "ABC".
                        found = existingName.Equals(item.name);
                        if (found)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!found)
                {
                    missing = true;
                    // The stored message omits the layer file path, which only the log line
                    // includes.
                    _layerErrors.Add("Koodin " + existingName + " määrittely puuttuu tasomäärittelystä");
                    WriteLog("Koodin " + existingName + " määrittely puuttuu tasomäärittelystä " + _layersPath);
                    missingCount += 1;
                }
            }
            _informer.SetMissing("layers", missing);
            _informer.SetMissingCount("layers", missingCount);
        }

        private void ArrangeShapes()
        {
            // Arrange shapes to lists
            foreach (dynamic item in _data)
            {
                try
                {
                    // Shapes other than point and line go to neither list but still widen the
                    // extents below.
                    switch (item.shape)
                    {
                        case "point":
                            _points.Add(item);
                            break;
                        case "line":
                            _linePoints.Add(item);
                            break;
                    }

                    // Update extents
                    try
                    {
                        // The inner try means a record stays in its list even when its coordinates
                        // fail to parse; it is only left out of the extents.
                        UpdateExtents(item);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void GroupLines()
        {
            // Group each line using the group name
            foreach (dynamic item in _linePoints)
            {
                try
                {
                    // A line point without group throws and joins no line, yet it is still counted
                    // among line points in Refresh.
                    if (!_lines.ContainsKey(item.group))
                    {
                        _lines.Add(item.group, new List<ExpandoObject>());
                    }
                    _lines[item.group].Add(item);
                }
                catch (Exception)
                {
                }
            }
        }

        private void UpdateExtents(dynamic item)
        {
            // Coordinates arrive as strings and are parsed with the current culture's number
            // format.
            double x = double.Parse(item.x);
            double y = double.Parse(item.y);
            // The first record seeds all four bounds. For example, points (2,5) and (4,1) give
            // minX 2, maxX 4, minY 1 and maxY 5.
            if (_extents == null)
            {
                _extents = new Dictionary<string, double>
                {
                    { "minX", x },
                    { "maxX", x },
                    { "minY", y },
                    { "maxY", y }
                };
            }
            if (x < _extents["minX"])
            {
                _extents["minX"] = x;
            }
            if (x > _extents["maxX"])
            {
                _extents["maxX"] = x;
            }
            if (y < _extents["minY"])
            {
                _extents["minY"] = y;
            }
            if (y > _extents["maxY"])
            {
                _extents["maxY"] = y;
            }
        }

        private void ListExistingLayers()
        {
            // List existing layers in data
            _existingLayers = new List<string>();
            foreach (dynamic item in _data)
            {
                // IndexOf drops duplicates and keeps names in order of first appearance.
                if (_existingLayers.IndexOf(item.layer) == -1)
                {
                    _existingLayers.Add(item.layer);
                }
            }
        }

        private void FindLayerSymbols()
        {
            // Find symbols of existing layers
            foreach (dynamic item in _layers)
            {
                // Definitions for unused layers keep whatever dwgPath they had before, unless they
                // carry the default symbol name.
                if (_existingLayers.IndexOf(item.name) == -1 && !item.name.Equals(_defaultSymbolName))
                {
                    // Skipping because layer doesn't exist in existing data
                    continue;
                }

                var hasSymbol = false;
                var defaultDwgPath = @"C:\Program Files\Ixsato Systems\AS Value Pack for Infra\Base\geo\sym\0000.dwg";
                try
                {
                    // A missing or null dwg member throws and counts as no symbol, as does an
                    // empty string.
                    if (item.dwg.Length > 0)
                    {
                        hasSymbol = true;
                    }
                }
                catch
                {
                }

                if (hasSymbol)
                {
                    // Check if layer symbol actually exists
                    if (System.IO.File.Exists(_symbolsFolder + item.dwg + ".dwg"))
                    {
                        item.dwgPath = _symbolsFolder + item.dwg + ".dwg";
                        item.dwgMissing = false;
                    }
                    else
                    {
                        // The missing flag is set only when some point record uses this layer;
                        // line points on it do not set it. Either way, the fixed default path is
                        // assigned.
                        foreach (dynamic point in _points)
                        {
                            // Set defined symbol missing when a point uses this layer
                            if (point.layer.Equals(item.name))
                            {
                                item.dwgMissing = true;
                                break;
                            }
                        }
                        item.dwgPath = defaultDwgPath;
                    }
                }
                else
                {
                    // Symbol not defined, use default symbol
                    item.dwgPath = defaultDwgPath;
                }
            }
        }

    }
}
