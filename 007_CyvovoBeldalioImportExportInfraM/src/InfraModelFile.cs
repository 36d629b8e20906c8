/*
 * Loads an InfraModel or LandXML document from disk and reads plan features and pipe networks out
 * of it. Load must be called first and must succeed, because it sets the document and its default
 * namespace, which every later reader uses. The readers return null while no document is loaded.
 * Load also reads the Application element's timeStamp into TimeStamp when it parses as a date.
 * Plan features from Roadways children and from PlanFeatures elements are gathered into one list,
 * and features with an empty code are counted for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    class InfraModelFile : InfraModelXml
    {
        /// <summary>
        /// Logger supplied by the caller; load and read problems are written here rather than
        /// thrown.
        /// </summary>
        private ILog _log;
        private XNamespace _ns;
        protected XDocument _doc;
        /// <summary>
        /// Stays null unless Load finds an Application timeStamp that parses.
        /// </summary>
        public DateTime? TimeStamp;

        internal InfraModelFile(ILog log)
        {
            _log = log;
        }

        internal bool Load(string filePath)
        {
            try
            {
                // Any failure here, such as a missing file or malformed XML, is caught below and
                // becomes a logged message and a false result.
                _doc = XDocument.Load(filePath);

                if (!IsValid(_doc))
                {
                    _log.Error("File was not InfraModel- or LandXML-file.");
                    return false;
                }
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
                return false;
            }
            // Element lookups below are qualified with the root's default namespace, so names like
            // Roadways only match when they share that namespace.
            _ns = _doc.Root.GetDefaultNamespace();

            // Header problems never fail the load; a missing Application element or timeStamp just
            // leaves TimeStamp null.
            ReadHeaders();
            return true;
        }

        private void ReadHeaders()
        {
            var root = _doc?.Root;
            if (root == null)
            {
                return;
            }

            // Only the first Application element is examined.
            var appElem = root.Elements(_ns + "Application").FirstOrDefault();
            if (appElem == null)
            {
                return;
            }

            var inTimeStamp = ReadAttribute(appElem, "timeStamp");
            if (inTimeStamp == null)
            {
                return;
            }

            // Text that does not parse leaves TimeStamp unchanged.
            if (DateTime.TryParse(inTimeStamp, out DateTime timeStamp))
            {
                TimeStamp = timeStamp;
            }
        }

        internal List<PlanFeature> ReadPlanFeatures()
        {
            var root = _doc?.Root;
            if (root == null)
            {
                return null;
            }

            _log.Info("Reading plan features");

            var planFeatures    = new List<PlanFeature>();
            var unknownInfraCodes = new HashSet<string>();
            // Passed by ref so that one total covers features read from both Roadways and
            // PlanFeatures.
            int emptyCodeCnt      = 0;

            // Roadways is looked up in the document's default namespace; each child of a Roadways
            // element is itself treated as a parent of plan features.
            foreach (var roadsNode in root.Elements(_ns + "Roadways"))
            {
                foreach (var childNode in roadsNode.Elements())
                {
                    ReadPlanFeatures(childNode, planFeatures, unknownInfraCodes, ref emptyCodeCnt);
                }
            }

            // Here the PlanFeatures element itself is the parent, so its features sit one level
            // shallower than those under Roadways.
            foreach (var planFeaturesNode in root.Elements(_ns + "PlanFeatures"))
            {
                ReadPlanFeatures(planFeaturesNode, planFeatures, unknownInfraCodes, ref emptyCodeCnt);
            }

            if (emptyCodeCnt > 0)
            {
                _log.Info("Number of elements with empty InfraCoding : " + emptyCodeCnt);
            }

            if (unknownInfraCodes.Count > 0)
            {
                _log.Info("Unknown InfraCoding-codes : " + String.Join(" ", unknownInfraCodes));
            }

            return planFeatures;
        }

        internal PipeNetworks ReadPipeNetworks()
        {
            var root = _doc?.Root;
            if (root == null)
            {
                return null;
            }

            var pipeNetworksElem = root.Elements(_ns + "PipeNetworks").FirstOrDefault();
            // Only the first PipeNetworks element is wrapped; the result is null when there is
            // none, so callers must check for it.
            return pipeNetworksElem != null ? new PipeNetworks(pipeNetworksElem, _log) : null;
        }

        private void ReadPlanFeatures(XElement parentNode, List<PlanFeature> planFeatures, HashSet<string> unknownInfraCodes, ref int emptyCodeCnt)
        {
            if (parentNode == null)
            {
                return;
            }

            foreach (var planFeatureNode in parentNode.Elements())
            {
                var pf = ReadPlanFeature(planFeatureNode);
                if (pf != null)
                {
                    // A whitespace-only code also counts as empty, and such features are still
                    // added.
                    if (String.IsNullOrWhiteSpace(pf.IMInfo.InfraCode))
                    {
                        emptyCodeCnt++;
                    }

                    planFeatures.Add(pf);
                }
            }
        }

        private PlanFeature ReadPlanFeature(XElement planFeatureNode)
        {
            if (planFeatureNode == null)
            {
                return null;
            }

            // The name is required, while desc is optional and may be null.
            var name = ReadAttribute(planFeatureNode, "name");

            if (name == null)
            {
                _log.Error("Missing name-attribute from PlanFeature element, not read.");
                return null;
            }

            var desc = ReadAttribute(planFeatureNode, "desc");
            var pf = new PlanFeature(name, desc);

            foreach (var descNode in planFeatureNode.Elements())
            {
                // Children are matched by local name, so their namespace does not matter here,
                // unlike the _ns-qualified lookups inside CoordGeom.
                if (descNode.Name.LocalName == "Location")
                {
                    // If there are several Location children, the last one wins.
                    pf.Position = Read3DPt(descNode.Value);
                }
                else if (descNode.Name.LocalName == "CoordGeom")
                {
                    // Takes the first PntList3D found under any IrregularLine; when none is found,
                    // pts is null, an error is logged, and the feature is kept without Points.
                    var lpn3dNode = descNode.Descendants(_ns + "IrregularLine")?.Descendants(_ns + "PntList3D").FirstOrDefault();
                    var pts       = lpn3dNode != null ? ReadPts(lpn3dNode.Value) : null;

                    if (pts != null)
                    {
                        pf.Points = pts;
                    }
                    else
                    {
                        _log.Error("Error in PlanFeature element coordinates reading (CoordGeom).");
                    }
                }
            }

            pf.IMInfo.SetFromElement(planFeatureNode);
            return pf;
        }

        private static bool IsValid(XDocument document)
        {
            if (document?.Root == null)
            {
                return false;
            }

            var namesp = document.Root.GetDefaultNamespace().NamespaceName;
            // Needs at least one child element and a default namespace containing either word in
            // any case; a root without xmlns has an empty namespace and fails.
            return document.Root.HasElements && (namesp.ToLower().Contains("inframodel") || namesp.ToLower().Contains("landxml"));
        }
    }
}
