using System.Collections.Generic;
using System.Linq;
using Cyvovo.Core.Math;
using GARNOTRO.Soundings.InfraFileReader;
using log4net;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// The soundings of an Infra transfer file, grouped by project. A block without coordinates
    /// (XY) is no sounding.
    /// </summary>
    internal class SoundingCollection
    {
        public SoundingCollection(string fileName, ILog log)
        {
            FileName = fileName;
            Sounding previous = null;
            foreach (InfraFileBlock block in new InfraReader().Read(fileName))
            {
                if (!block.Any(row => row.Strings[0] == "XY"))
                {
                    continue;
                }
                previous = new Sounding(block, previous);
                if (!Soundings.TryGetValue(previous.ProjectKey, out List<Sounding> project))
                {
                    Soundings[previous.ProjectKey] = project = new List<Sounding>();
                }
                project.Add(previous);
            }
            log.Info("Read " + Soundings.Sum(p => p.Value.Count) + " soundings in " + Soundings.Count + " projects from " + fileName);
        }

        public string FileName { get; }

        /// <summary>
        /// Soundings by project key (TY number, else OM name), in file order.
        /// </summary>
        public Dictionary<string, List<Sounding>> Soundings { get; } = new Dictionary<string, List<Sounding>>();

        /// <summary>
        /// The closed rectangle around the project's sounding positions, at the lowest of them.
        /// </summary>
        public LineString3D GetBoundary(string project)
        {
            var positions = Soundings[project].Select(s => s.Position).ToList();
            double minX = positions.Min(p => p.X), minY = positions.Min(p => p.Y), maxX = positions.Max(p => p.X), maxY = positions.Max(p => p.Y), z = positions.Min(p => p.Z);
            return new LineString3D
            {
                new Point3D(minX, minY, z),
                new Point3D(maxX, minY, z),
                new Point3D(maxX, maxY, z),
                new Point3D(minX, maxY, z),
                new Point3D(minX, minY, z),
            };
        }
    }
}
