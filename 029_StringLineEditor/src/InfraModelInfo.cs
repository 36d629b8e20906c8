/*
 * Stores typed InfraModel property sets (cable, footing, railing, fence, surface structure, plan
 * feature, switch) on AutoCAD entities as extended data under one registered application name,
 * reads them back and edits them in dialogs. The static tables give, for each type, a header pair
 * (stored type name and dialog title) followed by attribute keys with their display labels, and a
 * selection filter of entity types. An instance holds Type, InfraCode, Name and Attributes.
 * SetFromEntity, SetFromXmlNode or the dialogs fill it, and AttachTo writes it back. The xdata
 * layout is app name, type name, infra code, the key "name", the name, then key/value pairs, and
 * the reader expects that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

using System.Windows.Forms;
namespace StringLineEditor
{
    /// <summary>
    /// 添付情報。
    /// </summary>
    public class InfraModelInfo
    {
        /// <summary>
        /// 添付情報のタイプ。
        /// </summary>
        public enum InfraModelType
        {
            /// <summary>
            /// None has no entry in the property or filter tables, so its name and description are
            /// null, its filter is an empty string, and Edit refuses it.
            /// </summary>
            None = 0,
            Cable = 1,  // ケーブル
            Footing = 2, // 基礎
            Railing = 3, // 防護柵
            Fence = 4, // フェンス
            SurfaceStructure = 5, // 表面構造
            PlanFeature = 6, // 設計対象
            Switch = 7 // ポイント情報
        }
        /// <summary>
        /// プロパティの定義。
        /// Item1は拡張データとXMLファイルに記録される名称、Item2はダイアログに表示される名称。
        /// </summary>
        private static Dictionary<InfraModelType, List<Tuple<string, string>>> _properties = new Dictionary<InfraModelType, List<Tuple<string, string>>>
        {
            { InfraModelType.Cable, new List<Tuple<string, string>>{
                    new Tuple<string, string>("IM_cable", "Kaapeli"),
                    new Tuple<string, string>("label", "Nimi"),
                    new Tuple<string, string>("owner", "Omistaja"),
                    new Tuple<string, string>("networkType", "Verkko"),
                    new Tuple<string, string>("cableType", "Tyyppi"),
                    new Tuple<string, string>("radiusAround", "Säde"),
                    new Tuple<string, string>("widthRight", "Leveys oikealla"),
                    new Tuple<string, string>("heightAbove", "Korkeus päällä"),
                    new Tuple<string, string>("widthLeft", "Leveys vasemmalla"),
                    new Tuple<string, string>("heightBelow", "Korkeus alla"),
                } },
           { InfraModelType.Footing, new List<Tuple<string, string>>{
                    new Tuple<string, string>("IM_footing", "Jalusta"),
                    new Tuple<string, string>("label", "Nimi"),
                    new Tuple<string, string>("footingHeight", "Korkeus"),
                    new Tuple<string, string>("footingMaterial", "Materiaali"),
                    new Tuple<string, string>("foundationType", "Perustus"),
                    new Tuple<string, string>("radiusAround", "Säde"),
                    new Tuple<string, string>("length", "Pituus"),
                    new Tuple<string, string>("lengthDir", "Pituuden suunta"),
                    new Tuple<string, string>("width", "Leveys"),
                } },
            { InfraModelType.Railing, new List<Tuple<string, string>>{
                   new Tuple<string, string>("IM_railing", "Kaide"),
                   new Tuple<string, string>("label", "Nimi"),
                   new Tuple<string, string>("railingType", "Tyyppi"),
                   new Tuple<string, string>("purpose", "Käyttötarkoitus"),
                   new Tuple<string, string>("shockResistaceClass", "Iskunkestävyys"),
                   new Tuple<string, string>("snowPlowingDurabilityCategory", "Aurauksenkestävyys"),
                   new Tuple<string, string>("normalizedWorkingWidht", "Leveys"),
                   new Tuple<string, string>("railingHeight", "Korkeus"),
                   new Tuple<string, string>("railHeight", "Kaiteen korkeus"),
                   new Tuple<string, string>("railingMaterial", "Kaidemateriaali"),
                   new Tuple<string, string>("startType", "Alku"),
                   new Tuple<string, string>("endType", "Loppu"),
                } },
           { InfraModelType.Fence, new List<Tuple<string, string>>{
                   new Tuple<string, string>("IM_fence", "Aita"),
                   new Tuple<string, string>("label", "Nimi"),
                   new Tuple<string, string>("fenceType", "Tyyppi"),
                   new Tuple<string, string>("fenceHeight", "Korkeus"),
                   new Tuple<string, string>("postMaterial", "Tolpan materiaali"),
                   new Tuple<string, string>("postShape", "Tolpan muoto"),
               } },
               { InfraModelType.SurfaceStructure, new List<Tuple<string, string>>{
                   new Tuple<string, string>("IM_surfaceStructure", "Pintarakenne"),
                   new Tuple<string, string>("material", "Materiaali"),
                   new Tuple<string, string>("thickness", "Paksuus"),
                   new Tuple<string, string>("surfaceRef", "Pintaviite"),
               } },
               { InfraModelType.PlanFeature, new List<Tuple<string, string>>{
                   new Tuple<string, string>("IM_planfeature", "Suunnittelukohde"),
                   new Tuple<string, string>("type", "Tyyppi"),
                   new Tuple<string, string>("material", "Materiaali"),
                } },
               { InfraModelType.Switch, new List<Tuple<string, string>>{
                   new Tuple<string, string>("IM_switch", "Vaihde"),
                   new Tuple<string, string>("switchType", "Tyyppi"),
                   new Tuple<string, string>("switchHand", "Kätisyys"),
                   new Tuple<string, string>("switchJoint", "Liitos"),
               } }
        };
        /// <summary>
        /// モデルタイプ毎に選択させるエンティティタイプを定義したディクショナリー。
        /// </summary>
        private static Dictionary<InfraModelType, string> _entityTypeFilters = new Dictionary<InfraModelType, string>
        {
            { InfraModelType.Cable, "*POLYLINE" },
            { InfraModelType.Footing, "*POLYLINE,INSERT,POINT,CIRCLE" },
            { InfraModelType.Railing, "*POLYLINE" },
            { InfraModelType.Fence, "*POLYLINE" },
            { InfraModelType.SurfaceStructure, "*POLYLINE" },
            { InfraModelType.PlanFeature, "*POLYLINE,INSERT,POINT,CIRCLE" },
            { InfraModelType.Switch, "LINE,ARC,POLYLINE" },
        };
        /// <summary>
        /// 拡張データのRegApp名
        /// </summary>
        private static string _regAppName = "MILEREXInfraModelInfo";
        /// <summary>
        /// 現在のドキュメントが初期化済みであるか
        /// </summary>
        private static Dictionary<Document, bool> _regAppInitialized = new Dictionary<Document, bool>();

        public static string GetEntityTypeFilter(InfraModelType type)
        {
            // None is handled before the lookup because indexing the filter table with it would
            // throw KeyNotFoundException; the result is a comma-separated list of DXF entity names
            // with wildcards, such as "*POLYLINE,INSERT,POINT,CIRCLE" for Footing.
            return type == InfraModelType.None ? string.Empty: _entityTypeFilters[type];
        }

        /// <summary>
        /// RegAppNameが未登録ならば登録する
        /// </summary>
        public static void InitRegApp()
        {
            // Registration is done for the active drawing only, since each drawing has its own
            // RegApp table.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            // The per-Document cache means the table is opened at most once per drawing after a
            // successful run; later calls return at once.
            if (_regAppInitialized.TryGetValue(doc, out var init) && init)
                return;
            Database db = doc.Database;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                RegAppTable regAppTbl = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                // The record is added only when the name is missing; UpgradeOpen switches the
                // table from read to write just for that case.
                if (!regAppTbl.Has(_regAppName))
                {
                    regAppTbl.UpgradeOpen();
                    RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                    regAppTblRec.Name = _regAppName;
                    regAppTbl.Add(regAppTblRec);
                    tr.AddNewlyCreatedDBObject(regAppTblRec, true);
                }
                // The commit runs even when nothing was added, which closes the read-only
                // transaction normally.
                tr.Commit();
                // The flag is set only after the commit, so if anything above throws, the drawing
                // stays unmarked and the next call tries again.
                _regAppInitialized[doc] = true;
            }
        }
        /// <summary>
        /// 添付情報の種別。
        /// </summary>
        public InfraModelType Type { get; private set; } = InfraModelType.None;
        /// <summary>
        /// 添付情報の種別。
        /// </summary>
        public string TypeName
        {
            get { return GetTypeName(Type); }
        }
        /// <summary>
        /// タイプから名称を返す
        /// </summary>
        /// <param name="type">種別</param>
        /// <returns>名称</returns>
        public static string GetTypeName(InfraModelType type)
        {
            // Item1 of the header pair, e.g. Cable gives "IM_cable"; None gives null through the
            // null-conditional.
            return GetTypeData(type)?.Item1;
        }
        /// <summary>
        /// 添付情報の種別。
        /// </summary>
        public string TypeDescription
        {
            get { return GetTypeDescription(Type); }
        }
        /// <summary>
        /// 添付情報の種別の説明を返します。
        /// </summary>
        public static string GetTypeDescription(InfraModelType type)
        {
            // Item2 of the header pair, e.g. Cable gives "Kaapeli"; None gives null.
            return GetTypeData(type)?.Item2;
        }
        private static Tuple<string, string> GetTypeData(InfraModelType type)
        {
            // For a type with no table entry, TryGetValue leaves props null, so the method returns
            // null instead of throwing.
            _properties.TryGetValue(type, out var props);
            // The first tuple of each list is the type header, not an editable property; Edit and
            // EditSwitch skip it for that reason.
            return props?.First();
        }
        /// <summary>
        /// 添付情報
        /// </summary>
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// InfraModelコード。
        /// </summary>
        public string InfraCode { get; set; } = string.Empty;
        /// <summary>
        /// 添付情報の名称。
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 初期状態の添付情報を作成します。
        /// </summary>
        public InfraModelInfo()
        {

        }
        /// <summary>
        /// 指定した種別の添付情報を作成します。
        /// </summary>
        /// <param name="type">種別</param>
        public InfraModelInfo(InfraModelType type)
        {
            Type = type;
        }
        /// <summary>
        /// 指定した種別と名称の添付情報を作成します。
        /// </summary>
        public InfraModelInfo(InfraModelType type, string name)
        {
            Type = type;
            Name = name;
        }
        /// <summary>
        /// DBオブジェクトの拡張データから添付情報を取得します。
        /// </summary>
        /// <param name="ent">添付情報が保存されたDBオブジェクト</param>
        public void SetFromEntity(Entity ent)
        {
            // Attributes is replaced wholesale by what the xdata holds, so attributes set earlier
            // on this instance are discarded; the type, code and name fields keep their current
            // values when the xdata leaves them blank.
            Attributes = ReadInfraModelInfo(ent, out var typeName, out var infraCode, out var name);
            if (!string.IsNullOrWhiteSpace(typeName))
                Type = GetType(typeName);
            // When the xdata has no infra code, the code falls back to a mapping keyed by the
            // entity's layer; if that layer has no mapping, InfraCode is left as it was.
            if (!string.IsNullOrWhiteSpace(infraCode))
                InfraCode = infraCode;
            else if (InfraModelFile.ImMappingsOut.TryGetValue(ent.Layer, out var _infraCode)) // 拡張データに情報が書かれていなくてレイヤーにあるもの。
                InfraCode = _infraCode;
            if (!string.IsNullOrWhiteSpace(name))
                Name = name;
        }
        /// <summary>
        /// 属性値をセットします。
        /// </summary>
        /// <param name="info">セットする属性値の情報</param>
        public void SetAttributesFrom(InfraModelInfo info)
        {
            // A null source is ignored; otherwise keys present in both are overwritten by the
            // source value and keys only in this instance are kept.
            if (info == null)
                return;
            foreach (KeyValuePair<string, string> pair in info.Attributes)
                Attributes[pair.Key] = pair.Value;
        }
        /// <summary>
        /// XmlNodeから添付情報を取得します。
        /// </summary>
        public void SetFromXmlNode(XmlNode node)
        {
            if (node == null)
                return;
            // The "code" attribute must be a header name such as "IM_railing", or GetType throws.
            string code = InfraModelXml.ReadAttribute(node, "code");
            Type = GetType(code);
            // Each child's "label" becomes the key and "value" the value; every child needs a
            // label, because a null key makes the dictionary indexer throw ArgumentNullException,
            // and existing attributes with other keys stay.
            foreach (XmlNode n in node.ChildNodes)
                Attributes[InfraModelXml.ReadAttribute(n, "label")] = InfraModelXml.ReadAttribute(n, "value");
        }
        /// <summary>
        /// タイプ名から添付情報のタイプを取得します。
        /// 不明なタイプの場合は例外が発生します。
        /// </summary>
        /// <param name="typeName">タイプ名</param>
        /// <returns>添付情報のタイプ</returns>
        private InfraModelType GetType(string typeName)
        {
            // A reverse map from header name to type is built on every call, e.g. "IM_fence" maps
            // to Fence; an unknown name throws KeyNotFoundException and null throws
            // ArgumentNullException.
            return _properties.ToDictionary(x => x.Value[0].Item1, y => y.Key)[typeName];
        }
        /// <summary>
        /// DBオブジェクトから添付情報を取得します。
        /// </summary>
        /// <param name="ent">DBオブジェクト</param>
        /// <returns>添付情報</returns>
        public static Dictionary<string, string> ReadInfraModelInfo(Entity ent, out string typeName, out string infraCode, out string name)
        {
            typeName = string.Empty;
            infraCode = string.Empty;
            name = string.Empty;
            var result = new Dictionary<string, string>();
            // A null entity or one without xdata for this application gives an empty dictionary
            // and empty strings, not null.
            if (ent == null)
                return result;
            ResultBuffer rb = ent.GetXDataForApplication(InfraModelInfo._regAppName);
            if (rb == null)
                return result;
            ResultBufferEnumerator e = rb.GetEnumerator();
            bool notFirst = true;
            // AppName
            e.MoveNext();
            // Type
            while (e.MoveNext())
            {
                string key = e.Current.Value.ToString();
                // Items are taken in pairs; a trailing key without a value ends the loop and is
                // dropped.
                if (!e.MoveNext())
                    break;
                string value = e.Current.Value.ToString();
                // notFirst starts true, so only the first pair is read as type name and infra
                // code, matching the order AttachTo writes. For xdata [app, "IM_cable", "C1",
                // "name", "A", "owner", "X"] this gives typeName "IM_cable", infraCode "C1", name
                // "A" and the result {owner: X}.
                if (notFirst)
                {
                    typeName = key;
                    infraCode = value;
                }
                else if (key == "name")
                    name = value;
                else
                    result[key] = value;
                notFirst = false;
            }
            return result;
        }

        /// <summary>
        /// An entity without xdata yields an empty type name, and None yields null, so neither ever
        /// matches and both give false.
        /// </summary>
        public static bool HasInfo(Entity ent, InfraModelType type)
        {
            ReadInfraModelInfo(ent, out var typeName, out _, out _);
            return GetTypeName(type) == typeName;
        }

        public static string GetTypeName(Entity ent)
        {
            ReadInfraModelInfo(ent, out var typeName, out _, out _);
            return typeName;
        }

        public static string GetTypeDescription(Entity ent)
        {
            var typeName = GetTypeName(ent);
            // When no header matches, FirstOrDefault returns a default pair whose Value is null,
            // so the null-conditional returns null.
            return _properties.FirstOrDefault(x => x.Value[0].Item1 == typeName).Value?[0].Item2;
        }

        /// <summary>
        /// 添付情報をDBオブジェクトに記録します。
        /// </summary>
        /// <param name="tr">現在有効なトランザクションオブジェクト</param>
        /// <param name="objId">添付情報を記録するEntityのobjectId</param>
        /// <returns>添付情報を書き出しできたらtrue。 できなかったらfalse。</returns>
        public bool AttachTo(Transaction tr, ObjectId objId)
        {
            // A null or invalid id returns false without touching the transaction.
            if (objId.IsNull || !objId.IsValid)
                return false;
            // The object is opened for write because XData is assigned; a non-entity gives null
            // through the as-cast, and the other overload then returns false.
            Entity ent = tr.GetObject(objId, OpenMode.ForWrite) as Entity;
            return AttachTo(ent);
        }
        /// <summary>
        /// 添付情報をDBオブジェクトに記録する。
        /// </summary>
        /// <param name="ent">添付情報を記録するDBオブジェクト</param>
        public bool AttachTo(Entity ent)
        {
            if (ent == null)
                return false;
            // The application name must be registered in the drawing before xdata that refers to
            // it is assigned to an entity.
            InfraModelInfo.InitRegApp();
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, _regAppName));    // 01. RegApp
            // A None type has no name, so an empty string is stored in its place.
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, TypeName ?? string.Empty));            // 02. Type名
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, InfraCode));            // 03. InfraCode
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "name"));            // 04. 名称キー
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Name));            // 05. 名称
            // Attributes follow the name pair; the reader treats any later pair whose key is
            // "name" as the name, not as an attribute.
            foreach (var pair in Attributes)
            {
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, pair.Key));  // 06以降 属性名
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, pair.Value != null ? pair.Value : string.Empty));    //        属性値
            }
            // Assigning XData replaces this application's xdata on the entity, so the full set is
            // written each time.
            ent.XData = rb;
            return true;
        }
        /// <summary>
        /// 属性値を取得する。
        /// </summary>
        /// <param name="key">属性名</param>
        public string GetValue(string key)
        {
            // A missing key gives null, which the dialogs receive as an empty field.
            Attributes.TryGetValue(key, out var value);
            return value;
        }
        /// <summary>
        /// プロパティ編集。
        /// </summary>
        public bool Edit()
        {
            if (Type == InfraModelType.None)
                return false;
            var dlg = new PropertiesForm();
            dlg.Text = TypeDescription;
            dlg.InfraCode = InfraCode;
            // Dropping the header leaves the editable keys in table order; the dialog labels and
            // values follow that order index by index.
            var items = _properties[Type].Skip(1).ToList();
            dlg.Labels = items.Select(x => x.Item2).ToList();
            dlg.Values = items.Select(x => GetValue(x.Item1)).ToList();
            // On cancel the instance is left unchanged.
            if (dlg.ShowDialog() != DialogResult.OK)
                return false;
            InfraCode = dlg.InfraCode;
            // Every key in the table is written back, so keys that were absent before are added,
            // with whatever the dialog returned at the same index.
            for (var i = 0; i < items.Count; i++)
                Attributes[items[i].Item1] = dlg.Values[i];
            return true;
        }
        /// <summary>
        /// スイッチプロパティ編集。
        /// </summary>
        public bool EditSwitch(bool isSwitchPartEdit)
        {
            // The type must have a table entry holding the three switch keys, normally Switch;
            // None throws KeyNotFoundException at the lookup, and another type's Find returns
            // null, which throws when Item2 is read.
            var dlg = new SwitchPropertiesForm();
            dlg.Text = TypeDescription;
            var items = _properties[Type].Skip(1).ToList();
            string tagSwitchType = "switchType";
            string tagSwitchHand = "switchHand";
            string tagSwitchJoint = "switchJoint";
            dlg.SwitchTypeLabel = items.Find(x => x.Item1 == tagSwitchType).Item2;
            dlg.SwitchHandLabel = items.Find(x => x.Item1 == tagSwitchHand).Item2;
            dlg.SwitchJointLabel = items.Find(x => x.Item1 == tagSwitchJoint).Item2;
            dlg.SwitchName = Name;
            if (Attributes.TryGetValue(tagSwitchType, out var _type))
            {
                dlg.SwitchType = _type;
            }
            if (Attributes.TryGetValue(tagSwitchHand, out var _hand))
            {
                dlg.SwitchHand = _hand;
            }
            if (Attributes.TryGetValue(tagSwitchJoint, out var _joint))
            {
                dlg.SwitchJoint = _joint;
            }
            // The joint field is editable only when editing a switch part.
            dlg.EnableJointEdit = isSwitchPartEdit;
            if (dlg.ShowDialog() != DialogResult.OK)
                return false;
            Name = dlg.SwitchName;
            Attributes[tagSwitchType] = dlg.SwitchType;
            Attributes[tagSwitchHand] = dlg.SwitchHand;
            // Outside part editing the joint value is not written back, so any stored joint is
            // kept as it was.
            if (isSwitchPartEdit)
            {
                Attributes[tagSwitchJoint] = dlg.SwitchJoint;
            }
            return true;
        }

    }
}
