// Stand-in for the modelling host's feature model (Cyvovo.Beldalio.Core): a model holds a project,
// whose feature sets hold features, each of a feature type of the catalog (FeatureCatalog.xml beside this
// DLL), with the attributes and spatial attributes that its type allows. All in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Cyvovo.Core.IO;
using Cyvovo.Core.Model;

namespace Cyvovo.Beldalio.Core
{
    public class QuadriModel
    {
        public QuadriProject Project { get; }

        public List<ImExMetadata> MetaData { get; } = new List<ImExMetadata>();

        public QuadriModel()
            : this(QuadriFeatureTypeSet.Load())
        {
        }

        public QuadriModel(QuadriFeatureTypeSet featureTypes)
        {
            Project = new QuadriProject(featureTypes);
        }

        /// <summary>
        /// The id of the feature catalog (type registry) the model is built on.
        /// </summary>
        public int GetTypeRegistryId()
        {
            return Project.GetCompleteFeatureTypeSet().Id;
        }
    }

    public class QuadriProject
    {
        private readonly QuadriFeatureTypeSet featureTypes;

        public QuadriProject(QuadriFeatureTypeSet featureTypes)
        {
            this.featureTypes = featureTypes;
        }

        public QuadriFeatureSet GetEmptyFeatureSet()
        {
            return new QuadriFeatureSet(this);
        }

        public QuadriFeatureTypeSet GetCompleteFeatureTypeSet()
        {
            return featureTypes;
        }
    }

    /// <summary>
    /// A selection of the project's features; <see cref="DeleteFeatures"/> takes them out of it.
    /// </summary>
    public class QuadriFeatureSet : IObjectSet, IEnumerable<QuadriFeatureItem>, IDisposable
    {
        private readonly List<QuadriFeatureItem> items = new List<QuadriFeatureItem>();
        private bool disposed;

        public QuadriProject Project { get; }

        public QuadriFeatureSet(QuadriProject project)
        {
            Project = project;
        }

        public int Count => items.Count;

        public QuadriFeatureItem CreateNewFeature(int typeId)
        {
            var item = new QuadriFeatureItem(Project.GetCompleteFeatureTypeSet().GetFeatureType(typeId), Project.GetCompleteFeatureTypeSet());
            items.Add(item);
            return item;
        }

        public void AddItem(QuadriFeatureItem item)
        {
            items.Add(item);
        }

        public QuadriFeatureItem GetItem(int i)
        {
            return items[i];
        }

        public void DeleteFeatures()
        {
            items.Clear();
        }

        public bool IsDisposed()
        {
            return disposed;
        }

        public void Dispose()
        {
            disposed = true;
        }

        public IEnumerator<QuadriFeatureItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class QuadriFeatureItem
    {
        public QuadriFeatureType FeatureType { get; }

        public string Name { get; set; }

        public DateTime? VersionStartDate { get; set; }

        public QuadriAttributeSet Attributes { get; }

        public QuadriSpatialAttributeSet SpatialAttributes { get; }

        public QuadriFeatureItem(QuadriFeatureType featureType, QuadriFeatureTypeSet catalog)
        {
            FeatureType = featureType;
            Attributes = new QuadriAttributeSet(catalog, featureType.AttributeTypes.Select(t => t.Id), featureType.Name);
            SpatialAttributes = new QuadriSpatialAttributeSet(featureType);
        }
    }

    /// <summary>
    /// The feature catalog: feature types, attribute types and spatial attribute types by id.
    /// </summary>
    public class QuadriFeatureTypeSet
    {
        private readonly Dictionary<int, QuadriFeatureType> featureTypes = new Dictionary<int, QuadriFeatureType>();
        private readonly Dictionary<int, QuadriAttributeType> attributeTypes = new Dictionary<int, QuadriAttributeType>();
        private readonly Dictionary<int, QuadriSpatialAttributeType> spatialTypes = new Dictionary<int, QuadriSpatialAttributeType>();

        public int Id { get; private set; }

        /// <summary>
        /// Reads the catalog: Attribute elements (id, name, kind string|int|double|bool|date|enum|
        /// list|struct|association; a list's item is "association" or a struct's id; a struct's
        /// members and a feature's attributes and spatial are lists of ids; an enum's Value elements
        /// hold an int or a string value), Spatial elements (kind point|curve|solid) and Feature
        /// elements.
        /// </summary>
        public static QuadriFeatureTypeSet Load(string file = null)
        {
            file = file ?? Path.Combine(Path.GetDirectoryName(typeof(QuadriFeatureTypeSet).Assembly.Location), "FeatureCatalog.xml");
            var root = XDocument.Load(file).Root;
            var set = new QuadriFeatureTypeSet { Id = (int)root.Attribute("id") };
            foreach (var e in root.Elements("Attribute"))
            {
                var type = new QuadriAttributeType((int)e.Attribute("id"), (string)e.Attribute("name"), (string)e.Attribute("kind"))
                {
                    ItemTypeId = (string)e.Attribute("item") == "association" ? 0 : ((int?)e.Attribute("item") ?? 0),
                    Members = Ids(e.Attribute("members")),
                };
                foreach (var v in e.Elements("Value"))
                {
                    object value = v.Attribute("int") != null ? (object)(int)v.Attribute("int") : (string)v.Attribute("string");
                    type.LegalValues.Add(new QuadriEnumValue((int)v.Attribute("id"), (string)v.Attribute("name"), value));
                }
                set.attributeTypes.Add(type.Id, type);
            }
            foreach (var e in root.Elements("Spatial"))
            {
                var type = new QuadriSpatialAttributeType((int)e.Attribute("id"), (string)e.Attribute("name"), (string)e.Attribute("kind"));
                set.spatialTypes.Add(type.Id, type);
            }
            foreach (var e in root.Elements("Feature"))
            {
                var type = new QuadriFeatureType((int)e.Attribute("id"), (string)e.Attribute("name"),
                    new QuadriAttributeTypeSet(Ids(e.Attribute("attributes")).Select(set.GetAttributeType)),
                    Ids(e.Attribute("spatial")).Select(id => set.spatialTypes[id]).ToList());
                set.featureTypes.Add(type.Id, type);
            }
            return set;
        }

        private static List<int> Ids(XAttribute ids)
        {
            return ((string)ids ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }

        public QuadriFeatureType GetFeatureType(int id)
        {
            if (!featureTypes.TryGetValue(id, out var type))
            {
                throw new ArgumentException("Unknown feature type " + id);
            }
            return type;
        }

        public QuadriAttributeType GetAttributeType(int id)
        {
            if (!attributeTypes.TryGetValue(id, out var type))
            {
                throw new ArgumentException("Unknown attribute type " + id);
            }
            return type;
        }
    }

    public class QuadriFeatureType
    {
        public int Id { get; }

        public string Name { get; }

        public QuadriAttributeTypeSet AttributeTypes { get; }

        public List<QuadriSpatialAttributeType> SpatialAttributeTypes { get; }

        public QuadriFeatureType(int id, string name, QuadriAttributeTypeSet attributeTypes, List<QuadriSpatialAttributeType> spatialAttributeTypes)
        {
            Id = id;
            Name = name;
            AttributeTypes = attributeTypes;
            SpatialAttributeTypes = spatialAttributeTypes;
        }
    }

    public class QuadriAttributeTypeSet : IEnumerable<QuadriAttributeType>
    {
        private readonly List<QuadriAttributeType> types;

        public QuadriAttributeTypeSet(IEnumerable<QuadriAttributeType> types)
        {
            this.types = types.ToList();
        }

        /// <summary>
        /// The attribute type of this id, null when the feature type has none.
        /// </summary>
        public QuadriAttributeType Find(int id)
        {
            return types.FirstOrDefault(t => t.Id == id);
        }

        public IEnumerator<QuadriAttributeType> GetEnumerator()
        {
            return types.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return types.GetEnumerator();
        }
    }

    public class QuadriAttributeType
    {
        public int Id { get; }

        public string Name { get; }

        public string Kind { get; }

        /// <summary>
        /// A list's items: the struct type's id, or 0 for associations.
        /// </summary>
        public int ItemTypeId { get; set; }

        /// <summary>
        /// A struct's attribute type ids.
        /// </summary>
        public List<int> Members { get; set; }

        public List<QuadriEnumValue> LegalValues { get; } = new List<QuadriEnumValue>();

        public QuadriAttributeType(int id, string name, string kind)
        {
            Id = id;
            Name = name;
            Kind = kind;
        }
    }

    public class QuadriSpatialAttributeType
    {
        public int Id { get; }

        public string Name { get; }

        public string Kind { get; }

        public QuadriSpatialAttributeType(int id, string name, string kind)
        {
            Id = id;
            Name = name;
            Kind = kind;
        }
    }
}
