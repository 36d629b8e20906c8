// Stand-in for the CAD host's typed value lists: TypedValue, ResultBuffer and the DXF group codes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The host's DxfCode has more members than this stub; any code not listed here can still be
    /// given to TypedValue as a plain number.
    /// </summary>
    public enum DxfCode
    {
        Invalid = -9999, XDictionary = -6, PReactors = -5, Operator = -4, XDataStart = -3, FirstEntityId = -2, Start = 0,
        Text = 1, XRefPath = 1, ShapeName = 2, BlockName = 2, AttributeTag = 2, SymbolTableName = 2, AttributePrompt = 3,
        Description = 3, TextBigFontFile = 4, Handle = 5, LinetypeName = 6, TextStyleName = 7, LayerName = 8, CLShapeText = 9,
        XCoordinate = 10, YCoordinate = 20, ZCoordinate = 30, Elevation = 38, Thickness = 39, Real = 40, TxtSize = 40,
        Angle = 50, Visibility = 60, LayerLinetype = 61, Color = 62, HasSubentities = 66, Int16 = 70, Int32 = 90,
        Subclass = 100, ControlString = 102, XReal = 140, Int64 = 160, XInt16 = 170, NormalX = 210, Int8 = 280, Bool = 290,
        XTextString = 300, BinaryChunk = 310, ArbitraryHandle = 320, SoftPointerId = 330, HardPointerId = 340,
        SoftOwnershipId = 350, HardOwnershipId = 360, LineWeight = 370, ColorRgb = 420, ColorName = 430, Comment = 999,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003, ExtendedDataBinaryChunk = 1004, ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010, ExtendedDataWorldXCoordinate = 1011, ExtendedDataWorldXDisp = 1012,
        ExtendedDataWorldXDir = 1013, ExtendedDataYCoordinate = 1020, ExtendedDataZCoordinate = 1030,
        ExtendedDataReal = 1040, ExtendedDataDist = 1041, ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071
    }

    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public bool Equals(TypedValue other) => TypeCode == other.TypeCode && Equals(Value, other.Value);
        public override bool Equals(object obj) => obj is TypedValue other && Equals(other);
        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);

        public override string ToString() =>
            "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";

        /// <summary>The value as the drawing keeps it for its group code: a number becomes the code's own number type (1070 a short, 1071 an int, 160 a long, 1040 a double).</summary>
        internal TypedValue Stored()
        {
            int c = TypeCode;
            var type = (c >= 60 && c <= 79) || (c >= 170 && c <= 179) || (c >= 270 && c <= 289) || (c >= 1060 && c <= 1070) ? typeof(short)
                : (c >= 90 && c <= 99) || c == 1071 ? typeof(int)
                : c >= 160 && c <= 169 ? typeof(long)
                : (c >= 38 && c <= 59) || (c >= 140 && c <= 149) || (c >= 1040 && c <= 1042) ? typeof(double) : null;
            if (type == null || Value == null || Value is string || !(Value is IConvertible) || Value.GetType() == type) return this;
            return new TypedValue(c, Convert.ChangeType(Value, type, CultureInfo.InvariantCulture));
        }
    }

    public class ResultBuffer : Runtime.DisposableWrapper, IEnumerable<TypedValue>
    {
        private List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            this.values.AddRange(values);
        }

        public void Add(TypedValue value) => values.Add(value);


        public TypedValue[] AsArray() => values.ToArray();

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values.ToArray());

        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The native list behind this one: there is none here (the native modules are absent).</summary>
        public IntPtr UnmanagedObject => IntPtr.Zero;

        public override string ToString() => "(" + string.Join(",", values.Select(v => v.ToString())) + ")";
    }

    public sealed class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly TypedValue[] values;
        private int index = -1;

        internal ResultBufferEnumerator(TypedValue[] values) { this.values = values; }

        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Length;
        public void Reset() => index = -1;
        public void Dispose() { }
    }
}
