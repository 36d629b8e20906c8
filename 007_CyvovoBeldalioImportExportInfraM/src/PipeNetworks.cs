/*
 * Reads every PipeNetwork child of a pipe networks element into per-network lists of structures
 * and pipes, keyed by network name. Within each network the structures are read first, because
 * each pipe resolves its start and end structures against that network's list. Elements that throw
 * while being read are logged and skipped, and elements without a name are dropped. A null
 * networks element, or one with no children, leaves the object empty with a null Name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class PipeNetworks
    {
        private ILog _log;

        public string Name { get; private set; }

        /// <summary>
        /// Union of the network names that have structures or pipes, with pipe networks first and
        /// no duplicates.
        /// </summary>
        public List<string> Networks
        {
            get
            {
                var val = this.Pipes.Keys.ToList();
                val.AddRange(this.Structures.Keys);
                return val.Distinct().ToList();
            }
        }
        public Dictionary<string, List<Pipe>> Pipes { get; private set; } = new Dictionary<string, List<Pipe>>();

        public Dictionary<string, List<Structure>> Structures { get; private set; } = new Dictionary<string, List<Structure>>();

        public PipeNetworks(XElement pipeNetworksNode, ILog log)
        {
            // Returns before _log is set, so an empty object also has no logger.
            if (pipeNetworksNode == null || !pipeNetworksNode.HasElements)
            {
                return;
            }
            _log = log;
            var ns = pipeNetworksNode.GetDefaultNamespace();
            this.Name = InfraModelXml.ReadAttribute(pipeNetworksNode, "name");
            // Only direct PipeNetwork children are read.
            foreach (var oneNetworkNode in pipeNetworksNode.Elements(ns + "PipeNetwork"))
            {
                var networkName = InfraModelXml.ReadAttribute(oneNetworkNode, "name");
                var pipeNetworkType = InfraModelXml.ReadAttribute(oneNetworkNode, "pipeNetType");
                var networkState = InfraModelXml.ReadAttribute(oneNetworkNode, "state");
                // For type "other", a pipeNetworkType property on the network replaces the type
                // when SetFromElement succeeds and the property exists; otherwise "other" is kept.
                if (pipeNetworkType == "other")
                {
                    var imInfo = new InfraModelInfo();
                    if (imInfo.SetFromElement(oneNetworkNode))
                    {
                        var otherNetType = imInfo.GetValue("pipeNetworkType");
                        if (otherNetType != null)
                        {
                            pipeNetworkType = otherNetType;
                        }
                    }
                }
                // Stays empty when the network has no Structs element, so its pipes find no
                // structures and rely on their own point properties.
                var oneNetworkStructures = new List<Structure>();
                var structuresNode = oneNetworkNode.Descendants(ns + "Structs").FirstOrDefault();
                if (structuresNode != null)
                {
                    foreach (var oneStructNode in structuresNode.Descendants(ns + "Struct"))
                    {
                        Structure structEl = null;
                        try
                        {
                            structEl = new Structure(oneStructNode, pipeNetworkType, networkName, networkState);
                        }
                        catch (System.Exception ex)
                        {
                            _log.Error($"Error in reading network {networkName} struct : {ex.Message}");
                            continue;
                        }
                        // Structures without a name are not kept.
                        if (structEl?.IsValid == true)
                        {
                            oneNetworkStructures.Add(structEl);
                        }
                    }
                    // A later network with the same name replaces the earlier entry, in Pipes as
                    // well.
                    this.Structures[networkName] = oneNetworkStructures;
                }
                
                var pipesNode = oneNetworkNode.Descendants(ns + "Pipes").FirstOrDefault();
                if (pipesNode != null)
                {
                    var pipesInOneNetwork = new List<Pipe>();
                    foreach (var onePipeNode in pipesNode.Descendants(ns + "Pipe"))
                    {
                        Pipe pipeEl = null;
                        try
                        {
                            // A pipe that throws is logged and skipped, and the remaining pipes of
                            // the network are still read.
                            pipeEl = new Pipe(onePipeNode, pipeNetworkType, networkName, networkState, oneNetworkStructures);
                            if (pipeEl.IsValid)
                            {
                                pipesInOneNetwork.Add(pipeEl);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            _log.Error($"Error in reading network {networkName} Pipe : {ex.Message}");
                        }
                    }
                    this.Pipes[networkName] = pipesInOneNetwork;
                }
            }
        }
    }
}
