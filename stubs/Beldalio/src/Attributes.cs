// Stand-in for the modelling host's attributes (Cyvovo.Beldalio.Core): typed values, enums whose
// legal values come from the catalog, lists of structs or of associations to other features.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cyvovo.Beldalio.Core
{
    /// <summary>
    /// The attributes of a feature or a struct, at most one of each type, only of the types the
    /// owner allows.
    /// </summary>
    public class QuadriAttributeSet : IEnumerable<QuadriBaseAttribute>
    {
        private readonly QuadriFeatureTypeSet catalog;
        private readonly HashSet<int> allowed;
        private readonly string owner;
        private readonly List<QuadriBaseAttribute> attributes = new List<QuadriBaseAttribute>();

        public QuadriAttributeSet(QuadriFeatureTypeSet catalog, IEnumerable<int> allowedTypeIds, string owner)
        {
            this.catalog = catalog;
            allowed = new HashSet<int>(allowedTypeIds);
            this.owner = owner;
        }

        /// <summary>
        /// The attribute of this type, created when the set has none.
        /// </summary>
        public QuadriBaseAttribute EnsureAttribute(int typeId)
        {
            return TryGetAttribute(typeId, out var attribute) ? attribute : CreateNewAttribute(typeId);
        }

        /// <summary>
        /// A new attribute of this type, in place of any the set had.
        /// </summary>
        public QuadriBaseAttribute CreateNewAttribute(int typeId)
        {
            if (!allowed.Contains(typeId))
            {
                throw new ArgumentException("Attribute type " + typeId + " is not an attribute of " + owner);
            }
            DeleteAttribute(typeId);
            var attribute = QuadriBaseAttribute.Create(catalog.GetAttributeType(typeId), catalog);
            attributes.Add(attribute);
            return attribute;
        }

        public bool TryGetAttribute(int typeId, out QuadriBaseAttribute attribute)
        {
            attribute = attributes.FirstOrDefault(a => a.AttributeType.Id == typeId);
            return attribute != null;
        }

        public void DeleteAttribute(int typeId)
        {
            attributes.RemoveAll(a => a.AttributeType.Id == typeId);
        }

        public IEnumerator<QuadriBaseAttribute> GetEnumerator()
        {
            return attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return attributes.GetEnumerator();
        }
    }

    public abstract class QuadriBaseAttribute
    {
        public QuadriAttributeType AttributeType { get; }

        protected QuadriBaseAttribute(QuadriAttributeType attributeType)
        {
            AttributeType = attributeType;
        }

        internal static QuadriBaseAttribute Create(QuadriAttributeType type, QuadriFeatureTypeSet catalog)
        {
            switch (type.Kind)
            {
                case "string": return new QuadriStringAttribute(type);
                case "int": return new QuadriIntAttribute(type);
                case "double": return new QuadriDoubleAttribute(type);
                case "bool": return new QuadriBoolAttribute(type);
                case "date": return new QuadriDateTimeAttribute(type);
                case "enum": return new QuadriEnumAttribute(type);
                case "list": return new QuadriListAttribute(type, catalog);
                case "struct": return new QuadriStructAttribute(type, catalog);
                case "association": return new QuadriAssociationAttribute(type);
                default: throw new ArgumentException("Unknown attribute kind " + type.Kind);
            }
        }
    }

    public class QuadriStringAttribute : QuadriBaseAttribute
    {
        public QuadriStringAttribute(QuadriAttributeType type) : base(type) { }

        public string Value { get; set; }

        public void SetValue(string value) => Value = value;

        public override string ToString() => Value;
    }

    public class QuadriIntAttribute : QuadriBaseAttribute
    {
        public QuadriIntAttribute(QuadriAttributeType type) : base(type) { }

        public int Value { get; private set; }

        public void SetValue(int value) => Value = value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class QuadriDoubleAttribute : QuadriBaseAttribute
    {
        public QuadriDoubleAttribute(QuadriAttributeType type) : base(type) { }

        public double Value { get; set; }

        public void SetValue(double value) => Value = value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class QuadriBoolAttribute : QuadriBaseAttribute
    {
        public QuadriBoolAttribute(QuadriAttributeType type) : base(type) { }

        public bool Value { get; private set; }

        public void SetValue(bool value) => Value = value;

        public override string ToString() => Value.ToString();
    }

    public class QuadriDateTimeAttribute : QuadriBaseAttribute
    {
        public QuadriDateTimeAttribute(QuadriAttributeType type) : base(type) { }

        public DateTime DateTime { get; set; }

        public void SetValue(DateTime value) => DateTime = value;

        public override string ToString() => DateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One of the legal values of its type, by the value's id (0: none chosen).
    /// </summary>
    public class QuadriEnumAttribute : QuadriBaseAttribute
    {
        public QuadriEnumAttribute(QuadriAttributeType type) : base(type) { }

        public IEnumerable<QuadriEnumValue> LegalValues => AttributeType.LegalValues;

        public int ValueId { get; set; }

        public override string ToString()
        {
            var value = AttributeType.LegalValues.FirstOrDefault(v => v.Id == ValueId);
            return value == null ? "" : value.GetValue() + " " + value.Name;
        }
    }

    public class QuadriEnumValue
    {
        private readonly object value;

        public int Id { get; }

        public string Name { get; }

        public QuadriEnumValue(int id, string name, object value)
        {
            Id = id;
            Name = name;
            this.value = value;
        }

        public object GetValue() => value;
    }

    public class QuadriListAttribute : QuadriBaseAttribute
    {
        public QuadriListAttribute(QuadriAttributeType type, QuadriFeatureTypeSet catalog) : base(type)
        {
            List = new QuadriAttributeList(type, catalog);
        }

        public QuadriAttributeList List { get; }
    }

    /// <summary>
    /// The items of a list attribute: structs of the list's item type, or associations.
    /// </summary>
    public class QuadriAttributeList : IEnumerable<QuadriBaseAttribute>
    {
        private readonly QuadriAttributeType listType;
        private readonly QuadriFeatureTypeSet catalog;
        private readonly List<QuadriBaseAttribute> items = new List<QuadriBaseAttribute>();

        public QuadriAttributeList(QuadriAttributeType listType, QuadriFeatureTypeSet catalog)
        {
            this.listType = listType;
            this.catalog = catalog;
        }

        public QuadriBaseAttribute CreateNewAttribute()
        {
            var item = listType.ItemTypeId == 0
                ? new QuadriAssociationAttribute(listType)
                : QuadriBaseAttribute.Create(catalog.GetAttributeType(listType.ItemTypeId), catalog);
            items.Add(item);
            return item;
        }

        public IEnumerator<QuadriBaseAttribute> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class QuadriStructAttribute : QuadriBaseAttribute
    {
        public QuadriStructAttribute(QuadriAttributeType type, QuadriFeatureTypeSet catalog) : base(type)
        {
            SubAttributes = new QuadriAttributeSet(catalog, type.Members, type.Name);
        }

        public QuadriAttributeSet SubAttributes { get; }
    }

    public class QuadriAssociationAttribute : QuadriBaseAttribute
    {
        public QuadriAssociationAttribute(QuadriAttributeType type) : base(type) { }

        public QuadriFeatureItem AssociatedFeature { get; set; }
    }
}
