/*
 * Static helpers that turn XElement attributes and space-separated text into nullable numbers and
 * points for the InfraModel readers. Each reader returns null rather than throwing when text is
 * missing, too short or not numeric, so callers check for null or HasValue. ReadAttribute feeds
 * ReadDouble and the point parsers. Every point parser splits on spaces, parses each token with
 * ReadDouble and passes the second token to the point constructor before the first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class InfraModelXml
    {
        /// <summary>
        /// Looks up the attribute by local name with no namespace, and returns null when the
        /// element has no such attribute.
        /// </summary>
        internal static string ReadAttribute(XElement parentNode, string attributeName)
        {
            var attribute = parentNode.Attributes(attributeName).FirstOrDefault();
            return attribute?.Value;
        }

        internal static double? ReadDoubleAttribute(XElement parentNode, string attributeName)
        {
            return ReadDouble(ReadAttribute(parentNode, attributeName));
        }

        internal static Point3D? ReadPointAttribute(XElement parentNode, string attributeName)
        {
            return Read3DPt(ReadAttribute(parentNode, attributeName));
        }

        /// <summary>
        /// Searches every descendant Property element in the given namespace, not only direct
        /// children. It returns the value of the first one, in document order, whose label matches
        /// exactly, or null when none does.
        /// </summary>
        internal static string ReadIMPropertyValue(XElement parentNode, string propertyName, XNamespace ns)
        {
            return parentNode.Descendants(ns + "Property")
                .Cast<XElement>()
                .Where(node => node.Attribute("label").Value == propertyName)
                .Select(node => node.Attribute("value").Value)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the first descendant Feature whose code equals featureCode, or null.
        /// </summary>
        private XElement FindInfraModelFeature(XElement parentNode, string featureCode, XNamespace ns)
        {
            return parentNode.Descendants(ns + "Feature").Where(x => x.Attribute("code").Value == featureCode).FirstOrDefault();
        }

        /// <summary>
        /// Needs at least two tokens, and extra tokens are ignored. The second number is the first
        /// constructor argument, so "100 200" yields Point2D(200, 100).
        /// </summary>
        internal static Point2D? Read2DPt(string value)
        {
            if (value == null)
            {
                return null;
            }
            var stringSplit = value.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            if (stringSplit.Length < 2)
            {
                return null;
            }
            else
            {
                var xVal = ReadDouble(stringSplit[0]);
                var yVal = ReadDouble(stringSplit[1]);
                if (!yVal.HasValue || !xVal.HasValue)
                {
                    return null;
                }
                else
                {
                    return new Point2D(yVal.Value, xVal.Value);
                }
            }
        }

        /// <summary>
        /// Same rules as Read2DPt but with three tokens: "100 200 5" yields Point3D(200, 100, 5).
        /// </summary>
        internal static Point3D? Read3DPt(string value)
        {
            if (value == null)
            {
                return null;
            }
            var stringSplit = value.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            if (stringSplit.Length < 3)
            {
                return null;
            }
            else
            {
                var xVal = ReadDouble(stringSplit[0]);
                var yVal = ReadDouble(stringSplit[1]);
                var zVal = ReadDouble(stringSplit[2]);
                if (!yVal.HasValue || !xVal.HasValue || !zVal.HasValue)
                {
                    return null;
                }
                else
                {
                    return new Point3D(yVal.Value, xVal.Value, zVal.Value);
                }
            }
        }

        /// <summary>
        /// Uses the invariant culture with NumberStyles.Any, so "." is the decimal point and a
        /// comma is a group separator: "1,5" gives 15.
        /// </summary>
        internal static double? ReadDouble(string str)
        {
            if (str == null)
            {
                return null;
            }
            var success = double.TryParse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out double result);
            if (success)
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Reads triples and needs at least six tokens, that is, two points. "10 20 1 30 40 2"
        /// gives Point3D(20, 10, 1) and Point3D(40, 30, 2). Leftover values that don't complete a
        /// triple are dropped, and any non-numeric token makes the whole result null.
        /// </summary>
        protected static List<Point3D> ReadPts(string value)
        {
            if (value == null)
            {
                return null;
            }
            var stringSplit = value.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            if (stringSplit.Length < 6)
            {
                return null;
            }
            else
            {
                var returnVal = new List<Point3D>();
                var oneSetOfValues = new List<double>();
                foreach (var oneVal in stringSplit)
                {
                    var pointVal = ReadDouble(oneVal);
                    if (!pointVal.HasValue)
                    {
                        return null;
                    }
                    oneSetOfValues.Add(pointVal.Value);
                    if (oneSetOfValues.Count == 3)
                    {
                        returnVal.Add(new Point3D(oneSetOfValues[1], oneSetOfValues[0], oneSetOfValues[2]));
                        oneSetOfValues.Clear();
                    }
                }
                return returnVal;
            }
        }
    }
}
