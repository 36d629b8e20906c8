/*
 * Queries a WFS service with version 1.1.0 GetFeature requests and turns the GML responses into
 * GeometryPackets with Xdata for drawing. Each fetch method resets LastUniqueGeometries,
 * subscribes response handlers to the HandleErrorResponse and HandleResponseWithProgress
 * delegates, and calls RequestFeatures. RequestFeatures sends one request per bounding box, shows
 * any exception report, and passes the document to every subscribed handler. When a box returns
 * exactly MaxFeatures members, that answer is dropped and RecurseRequestFeatures asks again for
 * smaller boxes. Each handler parses its own feature type, and LastUniqueGeometries, keyed by
 * gml:id, lets only the first copy of a feature seen by any tile or thread into the output. The
 * handlers and the dictionary are instance state, so the two fetch methods must not run at the
 * same time on one client.
 */
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using Garnotro.Base.Drawing.Extensions;
using KuntaGML.Common;
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using VidLibNet;
using Cyvovo.Beldalio.KuntaGml.Common;
using Cyvovo.Beldalio.GmlXmlToGarnotro;
using Cyvovo.Beldalio.KuntaGml.MmlWfs;

namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    public class MmlWfsClient : WfsClient
    {
        /// <summary>
        /// Receives the packets of one top-level tile or of one point search. In
        /// FetchGeometriesBoundariesAndIds it is called from Parallel.For workers, so it may run on
        /// several threads at once.
        /// </summary>
        public delegate void AddGeometriesDelegate(List<GeometryPacket> geometries);

        /// <summary>
        /// Application name written on every Xdata entry that AddXdataForEachInList adds.
        /// </summary>
        private const string AppName = "KuntaGml";
        /// <summary>
        /// Height given to the label texts made by GetText and GetRekText.
        /// </summary>
        private const double TextSize = 3.5;

        /// <summary>
        /// Multicast handler that RequestFeatures invokes with each response that is not capped.
        /// The subscribed methods run in subscription order, and each appends its packets to the
        /// list it is given.
        /// </summary>
        public delegate void HandleResponseWithProgressDelegate(XmlDocument doc, List<GeometryPacket> AddGeometries);

        /// <summary>
        /// Maps gml:id to the packets made for that feature. A feature already present is skipped,
        /// which drops repeats where tiles overlap or where one response holds a feature twice.
        /// Each fetch replaces the dictionary with a new one.
        /// </summary>
        public ConcurrentDictionary<string, List<GeometryPacket>> LastUniqueGeometries = new ConcurrentDictionary<string, List<GeometryPacket>>();
        public List<string> LastBatchNames = new List<string>();

        public delegate void HandleErrorResponseDelegate(XmlDocument doc);

        public HandleResponseWithProgressDelegate HandleResponseWithProgress = null;

        /// <summary>
        /// Invoked by RequestFeatures on every parsed response before features are counted, so an
        /// exception report is shown even though it holds no features.
        /// </summary>
        public HandleErrorResponseDelegate HandleErrorResponse = null;
        /// <summary>
        /// Sent as MAXFEATURES. A response with exactly this many members is treated as truncated,
        /// and its box is split.
        /// </summary>
        public const int MaxFeatures = 2000;
        /// <summary>
        /// Resolves the wfs, gml, ktjkiiwfs and ows prefixes used in the XPath queries below.
        /// </summary>
        private XmlNamespaceManager nm = XmlHelper.NamespaceManager;
        /// <summary>
        /// Invariant format, so GetGeom parses decimal points the same way regardless of the
        /// machine's culture.
        /// </summary>
        private NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
        /// <summary>
        /// Runs two passes over the same tiling, first for KiinteistorajanSijaintitiedot and then
        /// for PalstanTunnuspisteenSijaintitiedot, each with only its own handler subscribed.
        /// Packets reach the caller tile by tile through AddGeometries while the fetch runs. The
        /// returned list is rebuilt at the end from LastUniqueGeometries and holds each unique
        /// feature from both passes.
        /// </summary>
        public List<GeometryPacket> FetchGeometriesBoundariesAndIds(BoundingBox bbTotal, AddGeometriesDelegate AddGeometries)
        {
            // A fresh dictionary, so ids seen in an earlier fetch do not suppress features now.
            LastUniqueGeometries = new ConcurrentDictionary<string, List<GeometryPacket>>();
            HandleErrorResponse += HandleResponseErrorMessage;
            HandleResponseWithProgress += HandleResponseKiinteistorajanSijaintitiedot;
            // Splits the whole area into top-level tiles by Partition with the argument 10000000.
            // Each tile is fetched in parallel and split further only if the server caps its
            // answer.
            var list = bbTotal.Partition(10000000);
            Parallel.For(0, list.Count, (i) =>
            {
                var temp = new List<GeometryPacket>();
                RecurseRequestFeatures(list[i], temp, "ktjkiiwfs:KiinteistorajanSijaintitiedot");
                // Called once per top-level tile, after all of that tile's sub-boxes are done.
                AddGeometries(temp);
            });
            // Only the second pass's handler stays subscribed from here on, so the second pass's
            // responses are not also parsed as boundary lines.
            HandleResponseWithProgress -= HandleResponseKiinteistorajanSijaintitiedot;
            HandleResponseWithProgress += HandleResponsePalstanTunnuspisteenSijaintitiedot;

            list = bbTotal.Partition(10000000);
            Parallel.For(0, list.Count, (i) =>
            {
                var temp = new List<GeometryPacket>();

                RecurseRequestFeatures(list[i], temp, "ktjkiiwfs:PalstanTunnuspisteenSijaintitiedot");
                AddGeometries(temp);
            });
            HandleResponseWithProgress -= HandleResponsePalstanTunnuspisteenSijaintitiedot;
            HandleErrorResponse -= HandleResponseErrorMessage;
            List<GeometryPacket> ret = new List<GeometryPacket>();
            // The swap runs on the stored packets after both passes, once per packet, because each
            // gml:id is stored once.
            if (SelectedEpsg.SwitchXy)
            {
                LastUniqueGeometries.Values.ToList().ForEach(gps => gps.ForEach(g => g.SwitchXy()));
            }
            LastUniqueGeometries.Values.ToList().ForEach(g => ret.AddRange(g));
            return ret;
        }

        /// <summary>
        /// Asks for one box. If the answer was capped at MaxFeatures, RequestFeatures has not
        /// parsed it, so the box is split by Partition and each part is asked again in parallel,
        /// down to boxes whose answer fits. A failed request returns -1 and ends the recursion for
        /// that box. Every level appends to the same temp list.
        /// </summary>
        void RecurseRequestFeatures(BoundingBox bb, List<GeometryPacket> temp, string featureType)
        {
            var requestResult = RequestFeatures(bb, temp, featureType);
            if (requestResult == MaxFeatures)
            {
                var four = bb.Partition();
                Parallel.For(0, four.Count, (i) => {
                    RecurseRequestFeatures(four[i], temp, featureType);
                });
            }
        }

        /// <summary>
        /// Queries RekisteriyksikonTietoja once in a 498-unit square centred on p, with no
        /// subdivision. If the answer is capped, the result holds only the search outline. For
        /// example, p = (1000, 2000) gives the box 751..1249 by 1751..2249.
        /// </summary>
        public List<GeometryPacket> FetchGeometriesMarks(Point3d p, AddGeometriesDelegate AddGeometries)
        {
            var bb = new BoundingBox(p.X - 249, p.Y - 249, p.X + 249, p.Y + 249, SelectedEpsg.Name);
            LastUniqueGeometries = new ConcurrentDictionary<string, List<GeometryPacket>>();

            HandleErrorResponse += HandleResponseErrorMessage;
            // Both handlers read the same response. The first makes the centred identifier labels
            // with their unit data, and the second makes the RajamerkinTietoja points under each
            // RekisteriyksikonPalstanTietoja.
            HandleResponseWithProgress += HandleResponseRekisteriyksikonTietojaInfoPoint;
            HandleResponseWithProgress += HandleResponseRekisteriyksikonTietojaRajamerkinTietoja;
            List<GeometryPacket> gps = new List<GeometryPacket>();

            RequestFeatures(bb, gps, "ktjkiiwfs:RekisteriyksikonTietoja");
            if (SelectedEpsg.SwitchXy)
            {
                gps.ForEach(g => g.SwitchXy());
            }
            // The search outline is added after the axis swap, so it is not swapped. Its colour
            // value is passed to RenderColor.FromRGB as it stands.
            gps.Add(new GeometryPacket(bb.ToPolyline(), new RenderSettings("RajamerkkienHakurajaus", RenderColor.FromRGB(20000))));
            AddGeometries(gps);
            // Unsubscribing restores the delegates, so a later FetchGeometriesBoundariesAndIds
            // does not also run these handlers.
            HandleErrorResponse -= HandleResponseErrorMessage;
            HandleResponseWithProgress -= HandleResponseRekisteriyksikonTietojaInfoPoint;
            HandleResponseWithProgress -= HandleResponseRekisteriyksikonTietojaRajamerkinTietoja;
            return gps;
        }

        /// <summary>
        /// For each PalstanTietoja member, builds a label and the rings of its surface on layer
        /// PalstanTietoja, tags them with two Xdata fields, and keeps them only for a gml:id not
        /// yet stored. Any exception inside one member, such as one raised by a missing gml:id
        /// attribute, drops that member, and the loop moves on to the next.
        /// </summary>
        private void HandleResponsePalstanTietoja(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:PalstanTietoja", nm);
            foreach (XmlNode n in nodes)
            {
                try
                {
                    var gpList = new List<GeometryPacket>();
                    var t = GetText(n);
                    if (t != null)
                    {
                        gpList.Add(new GeometryPacket(t, new RenderSettings("PalstanTietoja")));
                    }
                    var geoms = n.SelectSingleNode("ktjkiiwfs:sijainti/gml:Surface", nm);
                    if (geoms != null)
                    {
                        var g = GmlXmlInterpreter.GetSurface(geoms as XmlElement, "");
                        AddGeomsToGpList(gpList, g, "PalstanTietoja");
                    }
                    var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                    // ContainsKey only skips work cheaply. TryAdd is the check that holds when two
                    // threads parse the same feature, and only the thread whose add succeeds
                    // appends to its buffer.
                    if (!LastUniqueGeometries.ContainsKey(gmlid))
                    {
                        // Xdata goes on every packet already in gpList, so the geometry must be
                        // added before these calls.
                        AddXdataForEachInList(n, gpList, "paivityspvm");
                        AddXdataForEachInList(n, gpList, "rekisteriyksikonKiinteistotunnus");
                        if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                        {
                            gpList.ForEach(g => currentGeomBuffer.Add(g));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Passes each KiinteistorajanTietoja nested in a PalstanTietoja member to
        /// HandleXmlBorderInfoPart, which deals with errors and duplicates for each element.
        /// </summary>
        private void HandleResponsePalstanTietojaKiinteistorajanTietoja(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:PalstanTietoja", nm);
            foreach (XmlNode n in nodes)
            {
                var kiinteistorajanTietoja = n.SelectNodes("ktjkiiwfs:kiinteistorajanTietoja/ktjkiiwfs:KiinteistorajanTietoja", nm);
                foreach (XmlNode kt in kiinteistorajanTietoja)
                {
                    HandleXmlBorderInfoPart(currentGeomBuffer, kt);
                }
            }
        }

        /// <summary>
        /// Passes each RajamerkinTietoja nested in a PalstanTietoja member to HandleXmlBorderMark.
        /// </summary>
        private void HandleResponsePalstanTietojaRajamerkinTietoja(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:PalstanTietoja", nm);
            foreach (XmlNode n in nodes)
            {
                var kiinteistorajanTietoja = n.SelectNodes("ktjkiiwfs:rajamerkinTietoja/ktjkiiwfs:RajamerkinTietoja", nm);
                foreach (XmlNode kt in kiinteistorajanTietoja)
                {
                    HandleXmlBorderMark(currentGeomBuffer, kt);
                }
            }
        }

        /// <summary>
        /// Parses each KiinteistorajanSijaintitiedot curve onto layer
        /// KiinteistorajanSijaintitiedot, tagged with paivityspvm and interpolointitapa, and keeps
        /// it only for a gml:id not yet stored.
        /// </summary>
        private void HandleResponseKiinteistorajanSijaintitiedot(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:KiinteistorajanSijaintitiedot", nm);
            foreach (XmlNode n in nodes)
            {
                try
                {
                    var gpList = new List<GeometryPacket>();
                    // A missing interpolointitapa element throws here, and the catch skips the
                    // member.
                    var interpolointiTapa = Convert.ToInt32(n.SelectSingleNode("ktjkiiwfs:interpolointitapa", nm).InnerText); // (1 = Viiva on määritelty geometrisessa linja -elementissä välittömästi rajapistepareja yhdistävällä suoralla, 3 = Viiva on määritelty geometrisessa linja -elementissä välittömästi kaaripisteitä yhdistävällä kaarella, 99 = Ei määritelty)
                    var geoms = n.SelectSingleNode("ktjkiiwfs:sijainti/gml:Curve", nm);
                    if (geoms != null)
                    {
                        var g = GmlXmlInterpreter.GetCurve(geoms as XmlElement, "");
                        // For value 3, the first curve's first base geometry, cast to PolyArc, is
                        // replaced by one arc from ConvertToActualArcs. The Count check comes
                        // after this, so an empty curve list, or a geometry that is not a PolyArc,
                        // throws and drops the member.
                        if (interpolointiTapa == 3)
                        {
                            g[0] = new GmlPolyArc(ConvertToActualArcs(g[0].GetBaseGeometries()[0] as PolyArc), "");
                        }
                        if (g.Count > 0)
                        {
                            g.ForEach(gml => gml.GetBaseGeometries().ForEach(actual => gpList.Add(new GeometryPacket(actual, new RenderSettings("KiinteistorajanSijaintitiedot")))));
                        }
                    }
                    var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                    if (!LastUniqueGeometries.ContainsKey(gmlid))
                    {
                        AddXdataForEachInList(n, gpList, "paivityspvm");
                        AddXdataForEachInList(n, gpList, "interpolointitapa");
                        if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                        {
                            gpList.ForEach(g => currentGeomBuffer.Add(g));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Makes only the label of each PalstanTunnuspisteenSijaintitiedot member. With no label,
        /// the id is still stored with an empty list, so later copies of that member are skipped
        /// and nothing is drawn for it.
        /// </summary>
        private void HandleResponsePalstanTunnuspisteenSijaintitiedot(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:PalstanTunnuspisteenSijaintitiedot", nm);
            foreach (XmlNode n in nodes)
            {
                try
                {
                    var gpList = new List<GeometryPacket>();
                    var t = GetText(n);
                    if (t != null)
                    {
                        gpList.Add(new GeometryPacket(t, new RenderSettings("PalstanTunnuspisteenSijaintitiedot")));
                    }
                    var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                    if (!LastUniqueGeometries.ContainsKey(gmlid))
                    {
                        AddXdataForEachInList(n, gpList, "paivityspvm");
                        if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                        {
                            gpList.ForEach(g => currentGeomBuffer.Add(g));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Walks each RekisteriyksikonPalstanTietoja inside each RekisteriyksikonTietoja member.
        /// The label and gml:id come from the inner element, while six Xdata fields come from the
        /// enclosing element tn, so every label carries the data of its enclosing unit.
        /// </summary>
        private void HandleResponseRekisteriyksikonTietojaInfoPoint(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:RekisteriyksikonTietoja", nm);
            foreach (XmlNode tn in nodes)
            {
                var rektietoPalstatList = tn.SelectNodes("ktjkiiwfs:rekisteriyksikonPalstanTietoja/ktjkiiwfs:RekisteriyksikonPalstanTietoja", nm);
                foreach (XmlNode n in rektietoPalstatList)
                {
                    try
                    {
                        var gpList = new List<GeometryPacket>();
                        var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                        var textPointer = GetRekText(n);
                        if (textPointer != null)
                        {
                            gpList.Add(new GeometryPacket(textPointer, new RenderSettings("RekisteriyksikonTietojaTunnusPiste")));
                        }
                        if (!LastUniqueGeometries.ContainsKey(gmlid))
                        {
                            AddXdataForEachInList(n, gpList, "paivityspvm");
                            AddXdataForEachInList(n, gpList, "tekstiKartalla");
                            AddXdataForEachInList(n, gpList, "rekisteriyksikonKiinteistotunnus");
                            AddXdataForEachInList(tn, gpList, "kiinteistotunnus");
                            AddXdataForEachInList(tn, gpList, "olotila");
                            AddXdataForEachInList(tn, gpList, "rekisteriyksikkolaji");
                            AddXdataForEachInList(tn, gpList, "rekisterointipvm");
                            AddXdataForEachInList(tn, gpList, "nimi");
                            AddXdataForEachInList(tn, gpList, "maapintaala");
                            if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                            {
                                gpList.ForEach(g => currentGeomBuffer.Add(g));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Puts the surface rings of each RekisteriyksikonPalstanTietoja on layer
        /// RekisteriyksikonTietoja with three Xdata fields taken from the inner element alone.
        /// </summary>
        private void HandleResponseRekisteriyksikonTietojaArea(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var nodesRek = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:RekisteriyksikonTietoja", nm);
            foreach (XmlNode tn in nodesRek)
            {
                var nodes = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:RekisteriyksikonTietoja/ktjkiiwfs:rekisteriyksikonPalstanTietoja/ktjkiiwfs:RekisteriyksikonPalstanTietoja", nm);
                foreach (XmlNode n in nodes)
                {
                    try
                    {
                        var gpList = new List<GeometryPacket>();
                        var geoms = n.SelectSingleNode("ktjkiiwfs:sijainti/gml:Surface", nm);
                        if (geoms != null)
                        {
                            var g = GmlXmlInterpreter.GetSurface(geoms as XmlElement, "");
                            AddGeomsToGpList(gpList, g, "RekisteriyksikonTietoja");
                        }
                        var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                        if (!LastUniqueGeometries.ContainsKey(gmlid))
                        {
                            AddXdataForEachInList(n, gpList, "paivityspvm");
                            AddXdataForEachInList(n, gpList, "tekstiKartalla");
                            AddXdataForEachInList(n, gpList, "rekisteriyksikonKiinteistotunnus");
                            if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                            {
                                gpList.ForEach(g => currentGeomBuffer.Add(g));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Passes each KiinteistorajanTietoja under every RekisteriyksikonPalstanTietoja to
        /// HandleXmlBorderInfoPart.
        /// </summary>
        private void HandleResponseRekisteriyksikonTietojaKiinteistorajanTietoja(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var rektietoPalstatList = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:RekisteriyksikonTietoja/ktjkiiwfs:rekisteriyksikonPalstanTietoja/ktjkiiwfs:RekisteriyksikonPalstanTietoja", nm);
            foreach (XmlNode tn in rektietoPalstatList)
            {
                var kiinteistorajanTietoja = tn.SelectNodes("ktjkiiwfs:kiinteistorajanTietoja/ktjkiiwfs:KiinteistorajanTietoja", nm);
                foreach (XmlNode n in kiinteistorajanTietoja)
                {
                    HandleXmlBorderInfoPart(currentGeomBuffer, n);
                }
            }
        }

        /// <summary>
        /// Passes each RajamerkinTietoja under every RekisteriyksikonPalstanTietoja to
        /// HandleXmlBorderMark. This is the handler FetchGeometriesMarks subscribes.
        /// </summary>
        private void HandleResponseRekisteriyksikonTietojaRajamerkinTietoja(XmlDocument doc, List<GeometryPacket> currentGeomBuffer)
        {
            var rektietoPalstatList = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember/ktjkiiwfs:RekisteriyksikonTietoja/ktjkiiwfs:rekisteriyksikonPalstanTietoja/ktjkiiwfs:RekisteriyksikonPalstanTietoja", nm);
            foreach (XmlNode tn in rektietoPalstatList)
            {
                var rajamerkinTietoja = tn.SelectNodes("ktjkiiwfs:rajamerkinTietoja/ktjkiiwfs:RajamerkinTietoja", nm);
                foreach (XmlNode n in rajamerkinTietoja)
                {
                    HandleXmlBorderMark(currentGeomBuffer, n);
                }
            }
        }

        /// <summary>
        /// Turns one RajamerkinTietoja element into point packets on layer RajamerkinTietoja with
        /// nine Xdata fields. Its own try/catch means one bad element, such as one without gml:id,
        /// is skipped while the caller's loop goes on.
        /// </summary>
        private void HandleXmlBorderMark(List<GeometryPacket> currentGeomBuffer, XmlNode n)
        {
            try
            {
                var gpList = new List<GeometryPacket>();
                var geoms = n.SelectSingleNode("ktjkiiwfs:sijainti/gml:Point", nm);
                if (geoms != null)
                {
                    var g = GmlXmlInterpreter.GetPoint(geoms as XmlElement, "");
                    if (g.Count > 0)
                    {
                        g.ForEach(gml => gml.GetBaseGeometries().ForEach(actual => gpList.Add(new GeometryPacket(actual, new RenderSettings("RajamerkinTietoja")))));
                    }
                }
                var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                // Without a point, the id is still stored with an empty list, and later copies of
                // it are skipped.
                if (!LastUniqueGeometries.ContainsKey(gmlid))
                {
                    AddXdataForEachInList(n, gpList, "rajamerkkilaji");
                    AddXdataForEachInList(n, gpList, "numero");
                    AddXdataForEachInList(n, gpList, "numeronSiirtymaP");
                    AddXdataForEachInList(n, gpList, "numeronSiirtymaI");
                    AddXdataForEachInList(n, gpList, "rakenne");
                    AddXdataForEachInList(n, gpList, "lahdeaineisto");
                    AddXdataForEachInList(n, gpList, "suhdeMaanpintaan");
                    AddXdataForEachInList(n, gpList, "olemassaolo");
                    AddXdataForEachInList(n, gpList, "paivityspvm");
                    if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                    {
                        gpList.ForEach(g => currentGeomBuffer.Add(g));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns one KiinteistorajanTietoja element into curve packets on layer
        /// KiinteistorajanTietoja. Here interpolointitapa is only stored as Xdata, and curves are
        /// kept as GetCurve returns them, with no arc conversion.
        /// </summary>
        private void HandleXmlBorderInfoPart(List<GeometryPacket> currentGeomBuffer, XmlNode n)
        {
            try
            {
                var gpList = new List<GeometryPacket>();
                var geoms = n.SelectSingleNode("ktjkiiwfs:sijainti/gml:Curve", nm);
                if (geoms != null)
                {
                    var g = GmlXmlInterpreter.GetCurve(geoms as XmlElement, "");
                    if (g.Count > 0)
                    {
                        g.ForEach(gml => gml.GetBaseGeometries().ForEach(actual => gpList.Add(new GeometryPacket(actual, new RenderSettings("KiinteistorajanTietoja")))));
                    }
                }
                var gmlid = n.Attributes.GetNamedItem("gml:id").Value;
                if (!LastUniqueGeometries.ContainsKey(gmlid))
                {
                    AddXdataForEachInList(n, gpList, "kiinteistorajalaji");
                    AddXdataForEachInList(n, gpList, "lahdeaineisto");
                    AddXdataForEachInList(n, gpList, "paivityspvm");
                    AddXdataForEachInList(n, gpList, "interpolointitapa");
                    if (LastUniqueGeometries.TryAdd(gmlid, gpList.ToList().ToList()))
                    {
                        gpList.ForEach(g => currentGeomBuffer.Add(g));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the ExceptionText of an OWS exception report. Any other document, including a
        /// normal feature collection, shows nothing.
        /// </summary>
        private void HandleResponseErrorMessage(XmlDocument doc)
        {
            var errorText = doc.SelectSingleNode("/ows:ExceptionReport/ows:Exception/ows:ExceptionText", nm);
            if (errorText != null)
            {
                ShowMessage(errorText.InnerText);
            }
            return;
        }

        // Apart, so that WPF is loaded only when a message is shown: Mono has none, and there the
        // call throws, which RequestFeatures catches.
        private static void ShowMessage(string text)
        {
            MessageBox.Show(text);
        }

        /// <summary>
        /// One packet on the layer for each ring of each polygon, with the ring's own Xdata.
        /// </summary>
        private void AddGeomsToGpList(List<GeometryPacket> gpList, List<IGmlGeometry> gmls, string layer)
        {
            gmls.ForEach(gml => gml.GetBaseGeometriesWithXdata().ForEach(g => gpList.Add(new GeometryPacket(g.Key, new RenderSettings(layer), g.Value))));
        }

        /// <summary>
        /// Adds one string Xdata named nodeName, holding the element's text, to each packet now in
        /// gpList. An absent element or an empty list adds nothing, and packets added later get
        /// none.
        /// </summary>
        private void AddXdataForEachInList(XmlNode n, List<GeometryPacket> gpList, string nodeName)
        {
            var rekId = n.SelectSingleNode("ktjkiiwfs:" + nodeName, nm);
            if (rekId != null)
            {
                gpList.ForEach(g =>
                    g.Xdata.Add(new Xdata(AppName, nodeName, Xdata.Types.String, rekId.InnerText))
                );
            }
        }

        /// <summary>
        /// Makes a label from tekstiKartalla at the tunnuspisteSijainti point, top-justified at
        /// TextSize. Returns null when the point or text element is missing or the first parsed
        /// geometry is not a Point3d, and callers then make no label packet.
        /// </summary>
        private GARNOTRO.Base.Drawing.Entity.Text GetText(XmlNode n)
        {
            var pointNode = n.SelectSingleNode("ktjkiiwfs:tunnuspisteSijainti/gml:Point", nm);
            if (pointNode != null)
            {
                var g = GmlXmlInterpreter.GetPoint(pointNode as XmlElement, "");
                if (g.Count > 0 && (g[0] is Point3d))
                {
                    var textNode = n.SelectSingleNode("ktjkiiwfs:tekstiKartalla", nm);
                    if (textNode != null)
                    {
                        var pt = g[0] as Point3d;
                        var text = new GARNOTRO.Base.Drawing.Entity.Text(textNode.InnerText, pt, TextSize)
                        {
                            VerJustify = Text.VerJustifyType.Top
                        };
                        return text;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works like GetText, but the text is rekisteriyksikonKiinteistotunnus and it is centred
        /// both ways on the point.
        /// </summary>
        private GARNOTRO.Base.Drawing.Entity.Text GetRekText(XmlNode n)
        {
            var pointNode = n.SelectSingleNode("ktjkiiwfs:tunnuspisteSijainti/gml:Point", nm);
            if (pointNode != null)
            {
                var g = GmlXmlInterpreter.GetPoint(pointNode as XmlElement, "");
                if (g.Count > 0 && (g[0] is Point3d))
                {
                    var textNode = n.SelectSingleNode("ktjkiiwfs:rekisteriyksikonKiinteistotunnus", nm);
                    if (textNode != null)
                    {
                        var pt = g[0] as Point3d;
                        var text = new GARNOTRO.Base.Drawing.Entity.Text(textNode.InnerText, pt, TextSize)
                        {
                            HorJustify = Text.HorJustifyType.Middle,
                            VerJustify = Text.VerJustifyType.Middle
                        };
                        return text;
                    }
                }
            }
            return null;
        }

        private Geometry GetGeom(XmlNode fnode)
        {
            var elements = GetField("GEOM", fnode).Split(new[] { ' ', ',' });
            var pts = new List<Point3d>();
            for (int i = 0; i < elements.Length - 1; i += 2)
            {
                var strX = elements[i];
                var strY = elements[i + 1];
                pts.Add(new Point3d(Convert.ToDouble(strY, nfi), Convert.ToDouble(strX, nfi), Convert.ToDouble(0.0, nfi)));
            }
            // A single pair, or two pairs closer than 1e-14, is returned as a point. Otherwise a
            // polyline is built, returned only if its length is at least 2.0, and null is returned
            // if not.
            if (pts.Count == 1)
            {
                return pts[0];
            }
            if (pts.Count == 2 && pts[0].DistanceTo(pts[1]) < 1e-14)
            {
                return pts[0];
            }
            var pl = new VidLibNet.PolyLine();
            foreach (var p in pts)
            {
                pl.Append(p);
            }
            if (pl.Length >= 2.0)
            {
                return pl;
            }
            return null;
        }

        /// <summary>
        /// Returns the inner text of the ap:fieldName child, or an empty string when the child is
        /// missing or empty. It never returns null, so GetGeom can split the result directly.
        /// </summary>
        private string GetField(string fieldName, XmlNode fnode)
        {
            var fieldNode = fnode.SelectSingleNode("ap:" + fieldName, XmlHelper.NamespaceManager);
            string value = "";
            if (fieldNode != null)
            {
                value = fieldNode.InnerText;
            }
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value;
        }

        /// <summary>
        /// Replaces a polyline that approximates one arc with a single arc segment. The arc is
        /// built from the chord between the first and last vertices and the vertex at index Count /
        /// 2, so 5 vertices use index 2 and 4 vertices also use index 2. All other vertices are
        /// dropped.
        /// </summary>
        private PolyArc ConvertToActualArcs(PolyArc pl)
        {
            var plNew = new PolyArc();
            var centroid = new Arc(new Line(pl.get_VertexAt(0), pl.get_VertexAt(pl.Count - 1)), pl.get_VertexAt(pl.Count / 2));
            if (plNew.Count == 0)
                plNew.Append(centroid.Point1);
            // The end point is appended with the arc's curvature negated and the arc flag set. The
            // source's closed state is kept.
            plNew.Append(centroid.Point2, -centroid.Curvature, true);
            if (pl.IsClosed)
                plNew.MakeClosed();
            return plNew;
        }

        /// <summary>
        /// Sends one GetFeature request for the box and returns the member count, which is
        /// MaxFeatures when capped, or -1 on failure.
        /// </summary>
        private int RequestFeatures(BoundingBox bb, List<GeometryPacket> currentGeomBuffer, string typename)
        {
            int ret;
            try
            {
                var doc = new XmlDocument();
                // The box and srsname come from bb and SelectedEpsg, and MAXFEATURES is the cap
                // checked below.
                var request = $"{_url}?SERVICE=WFS&VERSION=1.1.0&REQUEST=GetFeature&MAXFEATURES={MaxFeatures}&BBOX={bb.ToStringWithEpsg()}&typename={typename}&srsname={SelectedEpsg.Name}";
                // A random file name serves as an id that ties this request's log entry to the
                // entry for its response.
                var logguid = System.IO.Path.GetRandomFileName();

                WriteLogToTemp(typename, logguid, request);
                var webRequest = (HttpWebRequest)WebRequest.Create(request);
                // Credentials are attached only when User is not empty.
                if (User != string.Empty)
                {
                    webRequest.Credentials = new NetworkCredential(User, Pwd);
                    webRequest.PreAuthenticate = true;
                }
                string xmlResponseString = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()).ReadToEnd();
                doc = new XmlDocument();
                doc.LoadXml(xmlResponseString);
                WriteLogToTemp(typename, logguid, doc);
                // Errors are reported before counting. An exception report has no featureMember,
                // so the count is 0 and the handlers find nothing to add.
                HandleErrorResponse?.Invoke(doc);
                var numOfGeometries = doc.SelectNodes("/wfs:FeatureCollection/gml:featureMember", nm).Count;
                // A full page may be truncated. Returning before the handlers keeps partial
                // results out, and RecurseRequestFeatures fetches the box again in smaller parts.
                // For example, 2000 members return 2000 with nothing parsed, while 1999 members
                // are parsed and 1999 is returned.
                if (numOfGeometries == MaxFeatures)
                {
                    return numOfGeometries;
                }
                HandleResponseWithProgress?.Invoke(doc, currentGeomBuffer);
                ret = numOfGeometries;
            }
            catch (Exception e)
            {
                // Any network or XML failure returns -1. This never equals MaxFeatures, so a
                // failed tile is not subdivided. The failure is shown where WPF can show it.
                try { ShowMessage(e.Message); } catch (Exception) { }
                ret = -1;
            }
            return ret;
        }
    }
}
