/*
 * Encodes drawing data as flat strings and decodes it again. Xdata entries, blocks and texts
 * become tag/value text joined by the separator characters declared here. ConvertDataRow reads
 * those strings from a data row's XDATA, BLOCKDATA, TEXTDATA and LAYER columns to build a
 * GeometryPacket around a geometry. Nothing is escaped, so names and values must not contain '¤',
 * '#' or '£' if they are to survive a round trip.
 */
using System;
using System.Collections.Generic;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using System.Data;
using System.Globalization;

namespace KuntaGML.Common
{
    public class Conversions
    {
        protected static NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

        /// <summary>
        /// Separates a tag or name from its value, e.g. "ScaleX¤2".
        /// </summary>
        public const char Sep = '¤';
        /// <summary>
        /// Separates whole entries within one string.
        /// </summary>
        public const char SepWord = '#';
        /// <summary>
        /// Inside a block attribute entry, separates the key part from the value part.
        /// </summary>
        public const char SepHalf = '£';

        #region XData

        public static string SerializeXdata(Xdata xData)
        {
            return xData.Name + Sep + xData.Value;
        }

        public static Xdata DeserializeXdata(string oracleString, string appName)
        {
            // Only the first two parts are used, so "a¤b¤c" gives name "a" and value "b". Text
            // with no '¤' gives a default Xdata. Every decoded value is stored with the string
            // type under appName.
            string[] props = oracleString.Split(Sep);

            if (props.Length > 1)
            {
                string name = oracleString.Split(Sep)[0];
                string val = oracleString.Split(Sep)[1];
                return new Xdata(appName, name, Xdata.Types.string_value, val);
            }
            else
                return new Xdata();
        }

        public static string SerializeXdataList(List<Xdata> xDatas)
        {
            string text = "";
            bool isSet = false;

            foreach (Xdata xdata in xDatas)
            {
                // isSet marks a non-empty list, so the trailing '#' is cut only when one was
                // added. Entries a=1 and b=2 give "a¤1#b¤2", and an empty list gives "".
                isSet = true;
                text += SerializeXdata(xdata) + SepWord;
            }
            if (isSet)
                text = text.Substring(0, text.Length - 1);

            return text;
        }

        public static List<Xdata> DeserializeXdataList(string oracleString, string appName)
        {
            List<Xdata> xDatas = new List<Xdata>();

            string[] texts = oracleString.Split(SepWord);
            foreach (string txt in texts)
            {
                // Empty segments, from "##" or a leading or trailing '#', are skipped. Decoded
                // entries are kept only if they have a non-empty app name and name and a non-null
                // value.
                if (txt != "")
                {
                    Xdata xdata = DeserializeXdata(txt, appName);

                    if (xdata.AppName != "" && xdata.Name != "" && xdata.Value != null)
                        xDatas.Add(xdata);
                }
            }
            return xDatas;
        }

        #endregion

        #region BlockData

        public const string TagBlockName = "BlockName";
        public const string TagRotation = "Rotation";
        public const string TagBlockKey = "BlockKey";
        public const string TagBlockValue = "BlockValue";
        public const string TagScaleX = "ScaleX";
        public const string TagScaleY = "ScaleY";
        public const string TagScaleZ = "ScaleZ";

        public static string SerializeBlock(Block b)
        {
            string blockData = "";

            // The name entry always comes first. Rotation and scales are written only when they
            // differ from 0 and 1 by more than 0.00001, so defaults produce no entry. Each
            // attribute becomes one entry: block "P" with attribute nro=5 and XScale 2 gives
            // "BlockName¤P#BlockKey¤nro£BlockValue¤5#ScaleX¤2".
            blockData += TagBlockName + Sep + b.Name;

            if (Math.Abs(b.RotRad) > 0.00001)
                blockData += SepWord + TagRotation + Sep + b.RotRad.ToString(nfi);

            foreach (string attTag in b.Attributes.Keys)
            {
                string val = b.Attributes.Get(attTag);

                blockData += SepWord + TagBlockKey + Sep + attTag + SepHalf + TagBlockValue + Sep + val;
            }

            if (Math.Abs(b.XScale - 1.0) > 0.00001)
                blockData += SepWord + TagScaleX + Sep + b.XScale.ToString(nfi);
            if (Math.Abs(b.YScale - 1.0) > 0.00001)
                blockData += SepWord + TagScaleY + Sep + b.YScale.ToString(nfi);
            if (Math.Abs(b.ZScale - 1.0) > 0.00001)
                blockData += SepWord + TagScaleZ + Sep + b.ZScale.ToString(nfi);


            return blockData;
        }

        public static Block DeserializeBlock(VidLibNet.Point3d insertPt, string blockData)
        {
            string blockName = "";
            double xsc = 1.0;       double ysc = 1.0;      double zsc = 1.0;
            double rot = 0.0;

            Attributes atts = new Attributes();

            string[] texts = blockData.Split(SepWord);
            foreach (string txt in texts)
            {
                // An entry containing '£' is a block attribute; any other entry is a single tag
                // and value.
                string[] atv = txt.Split(SepHalf);

                if (atv.Length > 1)
                {
                    string key = "";     string val = "";

                    foreach (string kv in atv)
                    {
                        string[] props = kv.Split(Sep);

                        if (props.Length > 1)
                        {
                            switch (props[0])
                            {
                                case TagBlockKey:
                                    key = props[1];
                                    break;
                                case TagBlockValue:
                                    val = props[1];
                                    break;
                            }
                        }
                    }

                    // A missing key or value part leaves "" in its place, and the pair is still
                    // added.
                    atts.Add(key, val);
                }
                else
                {
                    string[] props = txt.Split(Sep);

                    if (props.Length > 1)
                    {
                        #region switch
                        // Unknown tags are ignored, and absent tags keep their defaults: empty
                        // name, no rotation and scales of 1. Numbers are parsed with the invariant
                        // format, matching SerializeBlock.
                        switch (props[0])
                        {
                            case TagBlockName:
                                blockName = props[1];
                                break;
                            case TagRotation:
                                rot = Convert.ToDouble(props[1], nfi);
                                break;
                            case TagScaleX:
                                xsc = Convert.ToDouble(props[1], nfi);
                                break;
                            case TagScaleY:
                                ysc = Convert.ToDouble(props[1], nfi);
                                break;
                            case TagScaleZ:
                                zsc = Convert.ToDouble(props[1], nfi);
                                break;
                        }
                        #endregion
                    }

                }
            }


            Block block = new Block(insertPt, blockName, xsc, ysc, rot);

            // The constructor takes only the X and Y scales, so the Z scale is set afterwards.
            block.ZScale = zsc;

            block.Attributes = atts;

            return block;
        }

       #endregion

        #region TextData

        public const string TagTextString = "TextString";
        public const string TagTextHeight = "TextHeight";
        public const string TagTextJustify = "TextJustify";

        public static string SerializeText(Text t)
        {
            string textData = "";

            // Justification is not written. DeserializeText reads TagTextJustify but discards it
            // and always uses Middle.
            textData += TagTextString + Sep + t.TextString;

            if (Math.Abs(t.Rotation) > 0.00001)
                textData += SepWord + TagRotation + Sep + t.Rotation.ToString(nfi);

            // Height is always written, while rotation is left out when it is within 0.00001 of
            // zero.
            textData += SepWord + TagTextHeight + Sep + t.Height.ToString(nfi);
            
            return textData;
        }

        public static Text DeserializeText(VidLibNet.Point3d insertPt, string textData)
        {
            string textString = "";
            // Height falls back to 12 when the string has no TextHeight entry.
            double height = 12.0;
            double rot = 0.0;

            Text.JustifyType justify = Text.JustifyType.Middle;

            string[] texts = textData.Split(SepWord);
            foreach (string txt in texts)
            {
                string[] atv = txt.Split(Sep);

                if (atv.Length > 1)
                {
                    switch (atv[0])
                    {
                        case TagTextJustify:       break;
                        case TagTextString:   textString = atv[1];               break;
                        case TagRotation:    rot = Convert.ToDouble(atv[1], nfi);     break;
                        case TagTextHeight:    height = Convert.ToDouble(atv[1], nfi);     break;
                    }

                }
            }

            Text t = new Text(textString, insertPt, height);
            t.Justify = justify;
            // Rotation is assigned only when it is more than 0.000001 from zero; otherwise the
            // Text keeps the rotation it was constructed with.
            if (Math.Abs(rot) > 0.000001)
            {
                t.Rotation = rot;
            }

            return t;
        }

        #endregion

        /// <summary>
        /// Returns null when geom is null. A point with BLOCKDATA becomes a block and a point with
        /// TEXTDATA becomes a text. Anything else, including non-point geometry with either column
        /// filled, is wrapped as it is, and the Xdata decoded from XDATA is attached in every case.
        /// </summary>
        public static GeometryPacket ConvertDataRow(DataRow dr, VidLibNet.Geometry geom, RenderSettings rs, string appName)
        {
            GeometryPacket gp = null;

            List<Xdata> xDatas = Conversions.DeserializeXdataList(dr["XDATA"].ToString(), appName);

            if (geom != null)
            {
                // The layer override goes onto the object returned by GetCopy, not onto rs itself,
                // and applies only when LAYER is non-empty.
                RenderSettings dxfrs = rs.GetCopy();

                if (dr["LAYER"].ToString() != "")
                {
                    dxfrs.Layer = dr["LAYER"].ToString();
                }
                bool blockFound = false;

                if (dr["BLOCKDATA"].ToString() != "" && geom is VidLibNet.Point3d)
                {
                    Block block = Conversions.DeserializeBlock((VidLibNet.Point3d)geom, dr["BLOCKDATA"].ToString());

                    gp = new GeometryPacket(block, dxfrs, xDatas);
                    blockFound = true;
                }
                // When both columns are filled, this check runs after the block check, and its
                // packet replaces the block packet.
                if (dr["TEXTDATA"].ToString() != "" && geom is VidLibNet.Point3d)
                {
                    Text text = Conversions.DeserializeText((VidLibNet.Point3d)geom, dr["TEXTDATA"].ToString());

                    gp = new GeometryPacket(text, dxfrs, xDatas);
                    blockFound = true;
                }
                if (!blockFound)
                {
                    gp = new GeometryPacket(geom, dxfrs, xDatas);
                }
            }

            return gp;
        }
    }
}
