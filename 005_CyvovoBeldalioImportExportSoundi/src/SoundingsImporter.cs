/*
 * Reads a transfer file into a SoundingCollection and turns its contents into features in the
 * given feature set. Each project key becomes a ground-investigation feature, and each accepted
 * sounding becomes a bore-hole feature linked from that project's bore-hole list. Each bore hole
 * in turn links to an investigation feature whose type comes from the sounding's method
 * properties. ImportDataList fills per-row data and also collects SoilPoint records into a
 * per-project list, which ImportSoilPoints turns into sketch-geometry features once all of that
 * project's soundings are done. The ImportAttribute overloads are the shared write path: they skip
 * attribute id 0 and null values, and they set a value only when the attribute's kind matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARNOTRO.Soundings.InfraFileReader;
using log4net;
using Cyvovo.Core.Math;
using Cyvovo.Beldalio.Core;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
	internal class SoundingsImporter
	{
		/// <summary>
		/// These attribute names are stored in SoilPoint.SoilCodeAttributeName and written by
		/// ImportSoilPoints as the sketch attribute name, so each sketch feature records which kind
		/// of code it carries.
		/// </summary>
		private static readonly string SoilAttributeName = "Maalaji";

		private static readonly string SoilTypeAttributeName = "Maalajityyppi";

		private static readonly string SoilGroupAttributeName = "Maalajiryhmä";

		private static readonly string TerminationCodeAttributeName = "Päättymistapa";

		private static readonly string InvestigationMethodAttributeName = "Tutkimustapa";

		/// <summary>
		/// Logger supplied by the caller; every failure caught in this class is reported here
		/// instead of being rethrown.
		/// </summary>
		private ILog _log;

		public SoundingsImporter(ILog log)
		{
			_log = log;
		}

		/// <summary>
		/// Returns false when the file yields no soundings, when ImportGroundInvestigations reports
		/// a failure, or when reading or importing throws. Exceptions are logged and not
		/// propagated.
		/// </summary>
		internal bool Import(string transferFileName, QuadriFeatureSet features)
		{
			try
			{
				// The constructor reads the file. Soundings is keyed by project key, and each key
				// maps to that project's list of soundings.
				SoundingCollection soundingCollection = new SoundingCollection(transferFileName, _log);
				if (soundingCollection.Soundings.Count == 0)
				{
					return false;
				}
				if (!ImportGroundInvestigations(features, soundingCollection))
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				_log.Error("Import failed : ", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates one ground-investigation feature per project. Errors while setting the project's
		/// header attributes stop the whole import with false. Errors inside the per-sounding block
		/// are only logged, and the loop moves on to the next project.
		/// </summary>
		private bool ImportGroundInvestigations(QuadriFeatureSet features, SoundingCollection soundings)
		{
			try
			{
				foreach (KeyValuePair<string, List<Sounding>> soundingProject in soundings.Soundings)
				{
					QuadriFeatureItem quadriFeatureItem = features.CreateNewFeature(FeatureCatalog.GroundInvestigationTypeID);
					QuadriAttributeSet attributes = quadriFeatureItem.Attributes;
					QuadriSpatialAttributeSet spatialAttributes = quadriFeatureItem.SpatialAttributes;
					_ = quadriFeatureItem.FeatureType.SpatialAttributeTypes;
					string key = soundingProject.Key;
					List<Sounding> value = soundingProject.Value;
					quadriFeatureItem.Name = key;
					// The default description uses the key. Whenever the list is non-empty it is
					// replaced by the first sounding's projectName, even when that name is blank.
					// In that case the feature-level string overload writes no Description at all.
					string text = "Pohjatutkimusprojekti " + key;
					if (value.Count > 0)
					{
						text = value[0].projectName;
					}
					try
					{
						ImportAttribute(quadriFeatureItem, FeatureCatalog.Description, text);
						// Writes the same fixed culture code that ImportBoreHoleInvestigation
						// writes on each investigation.
						ImportAttribute(quadriFeatureItem, FeatureCatalog.CultureCode, 246);
						ImportAttribute(quadriFeatureItem, FeatureCatalog.Name, key);
						// The period end is the local clock time of the import, not a date read
						// from the file.
						ImportAttribute(quadriFeatureItem, FeatureCatalog.GroundInvestigationPeriodTo, DateTime.Now);
						ImportAttribute(quadriFeatureItem, FeatureCatalog.GroundInvestigationProjectNumber, key);
						LineString3D boundary = soundings.GetBoundary(key);
						// The line-string overload writes nothing when the boundary has fewer than
						// two points.
						ImportAttribute(spatialAttributes, FeatureCatalog.GroundInvestigationBoundary, boundary);
						// A project without soundings keeps its header attributes but gets no
						// bore-hole list and no soil symbols.
						if (value.Count <= 0)
						{
							continue;
						}
						// Collects symbols from every sounding of this project. They become sketch
						// features only after the loop, in ImportSoilPoints.
						List<SoilPoint> soilPoints = new List<SoilPoint>();
						try
						{
							// The list is created before any sounding is imported, because each
							// ImportSounding call appends an association item to it.
							QuadriListAttribute quadriListAttribute = attributes.EnsureAttribute(FeatureCatalog.GroundInvestigationBoreHoleList) as QuadriListAttribute;
							int num = 0;
							foreach (Sounding item in value)
							{
								if (ImportSounding(soundings.FileName, features, quadriFeatureItem, quadriListAttribute, item, soilPoints))
								{
									num++;
								}
							}
							_log.Info("Project " + key + ", imported " + num + " soundings.");
							// When no sounding was counted as imported, the list attribute is
							// removed so the project carries no bore-hole list.
							if (num == 0)
							{
								attributes.DeleteAttribute(FeatureCatalog.GroundInvestigationBoreHoleList);
							}
							ImportSoilPoints(features, soilPoints);
						}
						catch (Exception ex2)
						{
							_log.Error("Soundings project import failed : ", ex2);
						}
					}
					catch (Exception ex3)
					{
						_log.Error("GroundInvestigations import failed : ", ex3);
						return false;
					}
				}
				return true;
			}
			catch (Exception ex4)
			{
				_log.Error("GroundInvestigations import init failed : ", ex4);
				return false;
			}
		}

		/// <summary>
		/// Each SoilPoint becomes one sketch feature named after its code. The feature gets a 3D
		/// point at SymbolPt, and a two-point curve when LineEndPt is set. Its attribute list holds
		/// a name/value pair with the code's attribute name and code, plus a second pair carrying
		/// MethodCode when that is set.
		/// </summary>
		private void ImportSoilPoints(QuadriFeatureSet features, List<SoilPoint> soilPoints)
		{
			foreach (SoilPoint soilPoint in soilPoints)
			{
				QuadriFeatureItem quadriFeatureItem = features.CreateNewFeature(FeatureCatalog.SketchGeometry);
				quadriFeatureItem.Name = soilPoint.SoilCode;
				QuadriSpatialAttributeSet spatialAttributes = quadriFeatureItem.SpatialAttributes;
				ImportAttribute(spatialAttributes, FeatureCatalog.SketchGeometrySketch3DPoint, soilPoint.SymbolPt);
				if (soilPoint.LineEndPt.HasValue)
				{
					// The curve runs from the symbol point to the end point and marks the depth
					// interval the code covers.
					LineString3D lineString = new LineString3D
					{
						soilPoint.SymbolPt,
						soilPoint.LineEndPt.Value
					};
					ImportAttribute(spatialAttributes, FeatureCatalog.SketchGeometrySketch3DCurve, lineString);
				}
				QuadriListAttribute quadriListAttribute = quadriFeatureItem.Attributes.EnsureAttribute(FeatureCatalog.SketchGeometrySketchAttributeList) as QuadriListAttribute;
				QuadriAttributeSet subAttributes = (quadriListAttribute.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
				ImportAttribute(subAttributes, FeatureCatalog.SketchGeometrySketchAttributeName, soilPoint.SoilCodeAttributeName);
				ImportAttribute(subAttributes, FeatureCatalog.SketchGeometrySketchAttributeValue, soilPoint.SoilCode);
				// In this class, MethodCode is set only by AddTerminationPoint, so only
				// termination symbols get the second pair.
				if (soilPoint.MethodCode != null)
				{
					QuadriAttributeSet subAttributes2 = (quadriListAttribute.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
					ImportAttribute(subAttributes2, FeatureCatalog.SketchGeometrySketchAttributeName, "Tutkimustapa");
					ImportAttribute(subAttributes2, FeatureCatalog.SketchGeometrySketchAttributeValue, soilPoint.MethodCode);
				}
			}
		}

		/// <summary>
		/// Returns true once the bore-hole feature and its investigation feature exist and the
		/// investigation block did not throw. The return values of the helper calls in that block
		/// are ignored. The caller counts true results to decide whether the project keeps its
		/// bore-hole list.
		/// </summary>
		private bool ImportSounding(string fileName, QuadriFeatureSet features, QuadriFeatureItem groundInvestigationFeatureItem, QuadriListAttribute boreHoleListAttribute, Sounding sounding, List<SoilPoint> soilPoints)
		{
			// A null sounding or null method properties gives null, and GetValueOrDefault turns
			// that into 0. Either case is therefore rejected in the same way as a method with no
			// registered type id.
			int? num = sounding?.MethodProperties?.TypeRegistryId;
			if (num.GetValueOrDefault() == 0)
			{
				_log.Error("Tuntematon tutkimusmenetelmä : " + sounding.Method);
				return false;
			}
			try
			{
				// The association item is added to the project's list first and is then pointed at
				// the new bore-hole feature.
				QuadriAssociationAttribute quadriAssociationAttribute = boreHoleListAttribute.List.CreateNewAttribute() as QuadriAssociationAttribute;
				QuadriFeatureItem quadriFeatureItem = features.CreateNewFeature(FeatureCatalog.BoreHoleTypeID);
				quadriAssociationAttribute.AssociatedFeature = quadriFeatureItem;
				QuadriAttributeSet attributes = quadriFeatureItem.Attributes;
				QuadriSpatialAttributeSet spatialAttributes = quadriFeatureItem.SpatialAttributes;
				quadriFeatureItem.Name = sounding.Id;
				// For example, Id "K12" with CoordsId "7" gives the name "K12(7)"; a blank
				// CoordsId leaves the name as "K12".
				if (!string.IsNullOrWhiteSpace(sounding.CoordsId))
				{
					quadriFeatureItem.Name = quadriFeatureItem.Name + "(" + sounding.CoordsId + ")";
				}
				ImportAttribute(attributes, FeatureCatalog.Name, quadriFeatureItem.Name);
				// Null parts concatenate as empty strings. With only a name, the result is
				// "K12(7)" followed by three spaces.
				string value = quadriFeatureItem.Name + " " + sounding.Class + " " + sounding.Standard + " " + sounding.Sampler;
				ImportAttribute(attributes, FeatureCatalog.Description, value);
				ImportAttribute(attributes, FeatureCatalog.BoreHoleInitialGroundInvestigationName, groundInvestigationFeatureItem.Name);
				ImportAttribute(spatialAttributes, FeatureCatalog.Point, sounding.Position);
				// The same sounding position is written as both the point and the planned
				// position.
				ImportAttribute(spatialAttributes, FeatureCatalog.BoreHolePlannedPosition, sounding.Position);
				try
				{
					QuadriListAttribute quadriListAttribute = attributes.EnsureAttribute(FeatureCatalog.BoreHoleBoreHoleInvestigationList) as QuadriListAttribute;
					QuadriAssociationAttribute quadriAssociationAttribute2 = quadriListAttribute.List.CreateNewAttribute() as QuadriAssociationAttribute;
					// The investigation feature's type comes from the method properties. It is
					// linked through the bore hole's own investigation list.
					QuadriFeatureItem quadriFeatureItem2 = features.CreateNewFeature(sounding.MethodProperties.TypeRegistryId);
					quadriAssociationAttribute2.AssociatedFeature = quadriFeatureItem2;
					ImportBoreHoleInvestigation(quadriFeatureItem2, sounding, fileName);
					ImportWaterTubeData(quadriFeatureItem2, sounding);
					// Data rows are processed before the investigation and termination symbols are
					// added. Soil layer symbols therefore come first in soilPoints, in row order.
					ImportDataList(features, quadriFeatureItem2, sounding, soilPoints);
					AddInvestigationPoint(soilPoints, sounding);
					AddTerminationPoint(soilPoints, sounding);
				}
				catch (Exception ex2)
				{
					_log.Error("Tutkimustiedon tuonti epäonnistui : ", ex2);
					return false;
				}
			}
			catch (Exception ex3)
			{
				_log.Error("Tutkimuksen tuonti epäonnistui : ", ex3);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each entry of DataRows is a group of rows. The first row holds the main values, with
		/// depth in column 0, and the rows after it carry extra records tagged "LB" or "RK". Main
		/// rows with fewer than NumDataListColumns cells are skipped. Each accepted row becomes
		/// either a struct item in the data list or a separate part feature, depending on
		/// TypePartListItemRegistryId. While the rows are read, the method also tracks soil,
		/// soil-type and soil-group codes as depth layers and emits a SoilPoint each time a layer
		/// ends.
		/// </summary>
		private void ImportDataList(QuadriFeatureSet features, QuadriFeatureItem soundingFeatureItem, Sounding sounding, List<SoilPoint> soilPoints)
		{
			if (sounding.DataRows.Count == 0)
			{
				return;
			}
			// The first three hold the codes seen on the latest row, and text4 and text5 hold the
			// type and group codes of the layers still open. num is the depth of the previous row
			// with a depth; num2, num3 and num4 are the start depths of the open soil, type and
			// group layers.
			string text = null;
			string text2 = null;
			string text3 = null;
			string text4 = null;
			string text5 = null;
			double num = 0.0;
			double num2 = 0.0;
			double num3 = 0.0;
			double num4 = 0.0;
			SoundingMethodProperties methodProperties = sounding.MethodProperties;
			// Soil layer tracking runs only when the method has a soil type attribute.
			bool flag = methodProperties.SoilTypeAttributeId != 0;
			if (flag)
			{
				// This pre-scan seeds the open codes from the first long-enough row that has a
				// non-blank soil code. It also seeds all three start depths from that row's depth.
				// If the depth does not parse, the scan still stops and the start depths stay at
				// 0.
				foreach (List<InfraFileRow> dataRow in sounding.DataRows)
				{
					InfraFileRow infraFileRow = dataRow[0];
					if (infraFileRow.Count >= methodProperties.NumDataListColumns)
					{
						text = infraFileRow.TryGetString(methodProperties.SoilCodeColumnNr);
						if (string.IsNullOrWhiteSpace(text))
						{
							continue;
						}
						text4 = Sounding.GetSoilTypeCode(text);
						text5 = Sounding.GetSoilGroupCode(text4);
						double? num5 = infraFileRow.TryDouble(0);
						if (!num5.HasValue)
						{
							break;
						}
						num2 = num5.Value;
						num3 = num5.Value;
						num4 = num5.Value;
						break;
					}
				}
			}
			// Each optional part of the import is enabled by a non-zero registry id in the method
			// properties.
			bool flag2 = methodProperties.GranularityListRegistryId != 0;
			bool flag3 = methodProperties.LabRemarkTyperegistryId != 0;
			bool flag4 = methodProperties.DataSubListTypeRegistryId != 0;
			bool flag5 = methodProperties.TypePartListItemRegistryId != 0;
			QuadriAttributeSet attributes = soundingFeatureItem.Attributes;
			QuadriListAttribute quadriListAttribute = null;
			QuadriListAttribute quadriListAttribute2 = null;
			try
			{
				// Only one of the two lists is created: a list of part-feature associations, or a
				// list of struct items.
				if (flag5)
				{
					quadriListAttribute2 = (attributes.EnsureAttribute(methodProperties.TypePartListRegistryId) as QuadriListAttribute);
				}
				else
				{
					quadriListAttribute = (attributes.EnsureAttribute(methodProperties.DataListTypeRegistryId) as QuadriListAttribute);
				}
			}
			catch (Exception ex)
			{
				_log.Error("Sounding " + methodProperties.Name + " attribute list creation failed : ", ex);
				return;
			}
			// A failed "as" cast, where the ensured attribute is not a list, leaves both lists
			// null. The method then logs the problem and imports no rows.
			if (quadriListAttribute == null && quadriListAttribute2 == null)
			{
				_log.Error("Sounding " + methodProperties.Name + " list attribute null.");
				return;
			}
			Point3D position = sounding.Position;
			string text6 = null;
			double? value = null;
			// Counter for part feature names. For an investigation named "PA K12(7)", the parts
			// become "PA K12(7) 1", "PA K12(7) 2" and so on. The counter advances for every
			// long-enough row, including rows whose depth later fails to parse.
			int num6 = 0;
			foreach (List<InfraFileRow> dataRow2 in sounding.DataRows)
			{
				InfraFileRow infraFileRow2 = dataRow2[0];
				if (infraFileRow2.Count < methodProperties.NumDataListColumns)
				{
					continue;
				}
				try
				{
					QuadriAttributeSet quadriAttributeSet = null;
					if (flag5)
					{
						QuadriFeatureItem quadriFeatureItem = features.CreateNewFeature(methodProperties.TypePartListItemRegistryId);
						QuadriFeatureItem quadriFeatureItem2 = quadriFeatureItem;
						string name = soundingFeatureItem.Name;
						string text7 = " ";
						int num7 = ++num6;
						quadriFeatureItem2.Name = name + text7 + num7.ToString();
						(quadriListAttribute2.List.CreateNewAttribute() as QuadriAssociationAttribute).AssociatedFeature = quadriFeatureItem;
						quadriAttributeSet = quadriFeatureItem.Attributes;
					}
					else
					{
						quadriAttributeSet = (quadriListAttribute.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
					}
					string text8 = null;
					string text9 = "";
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					SortedDictionary<double, double> sortedDictionary = new SortedDictionary<double, double>();
					// "LB" rows with more than two cells add a key/value pair for lab values and
					// extend the lab remark. "RK" rows feed the granularity table only when it is
					// enabled. Any row that is not "RK", and is not an "LB" row while the lab
					// remark is enabled, is appended to the observation remark. "RK" rows are
					// never added to the remark.
					if (dataRow2.Count > 1)
					{
						foreach (InfraFileRow item in dataRow2.Skip(1))
						{
							string @string = item.GetString(0);
							if (item.Count > 2)
							{
								if (@string == "LB")
								{
									string string2 = item.GetString(1);
									string string3 = item.GetString(2);
									dictionary[string2] = string3;
									// For example, LB rows "w 23.5" and "rho 1.9" give "w 23.5 rho
									// 1.9 ". The trailing space is trimmed when the remark is
									// written.
									text8 = text8 + string2 + " " + string3 + " ";
								}
								else if (flag2 && @string == "RK")
								{
									double? num8 = item.TryDouble(1);
									double? num9 = item.TryDouble(2);
									if (num8.HasValue && num9.HasValue)
									{
										// The sorted dictionary keeps screen sizes in ascending
										// order. A repeated screen size keeps the last penetration
										// value read.
										sortedDictionary[num8.Value] = num9.Value;
									}
								}
							}
							if (@string != "RK" && (@string != "LB" || !flag3))
							{
								text9 = text9 + " " + string.Join(" ", item);
							}
						}
					}
					double? num10 = null;
					// When the method has a start-depth column and this row's value parses, the
					// row starts a new layer: both the open soil layer's start depth and the point
					// depth are reset to it.
					if (sounding.MethodProperties.StartDepthColumnNr.HasValue)
					{
						num10 = infraFileRow2.TryDouble(sounding.MethodProperties.StartDepthColumnNr.Value);
						if (num10.HasValue)
						{
							num2 = num10.Value;
							num = num10.Value;
						}
					}
					double? num11 = infraFileRow2.TryDouble(0);
					if (!num11.HasValue)
					{
						continue;
					}
					// Readings with a magnitude of 9900 or more are not used as depths. Such rows
					// get no depth attribute, take no part in soil tracking, and leave value
					// unchanged from the previous row.
					bool flag6 = Math.Abs(num11.Value) < 9900.0;
					if (flag6)
					{
						// With absolute heights, the reading is subtracted from the position
						// height. For example, Z 12.4 and a reading of 10.0 give 2.4. Otherwise
						// the reading itself is used.
						value = ((!methodProperties.HasAbsoluteHeights) ? num11 : (position.Z - num11));
					}
					if (flag && flag6)
					{
						text6 = infraFileRow2.TryGetString(methodProperties.SoilCodeColumnNr);
						// A blank cell or "-" means the row has no soil code.
						bool flag7 = !string.IsNullOrWhiteSpace(text6) && text6 != "-";
						if (flag7 && num10.HasValue)
						{
							text = text6;
						}
						// Without a start depth, a changed code closes the open layer from its
						// start down to the previous row's depth. For example, with rows at 0.0
						// Sa, 1.0 Sa and 2.0 Mr, the row at 2.0 emits Sa from 0.0 to 1.0, and Mr
						// then opens at 1.0. A false result leaves the open layer in place.
						if (flag7 && (num10.HasValue || text6 != text) && AddSoilPoint(soilPoints, text, SoilAttributeName, sounding, num2, value, num))
						{
							text = text6;
							num2 = num;
						}
						if (flag7)
						{
							text2 = Sounding.GetSoilTypeCode(text6);
							text3 = Sounding.GetSoilGroupCode(text2);
						}
						// Type and group layers follow the same rule as soil codes, each with its
						// own start depth. Blank or "-" type codes and blank group codes never
						// close a layer.
						if (!string.IsNullOrWhiteSpace(text2) && text2 != "-" && text2 != text4 && AddSoilPoint(soilPoints, text4, SoilTypeAttributeName, sounding, num3, value, num))
						{
							text4 = text2;
							num3 = num;
						}
						if (!string.IsNullOrWhiteSpace(text3) && text3 != text5 && AddSoilPoint(soilPoints, text5, SoilGroupAttributeName, sounding, num4, value, num))
						{
							text5 = text3;
							num4 = num;
						}
						// num follows the last usable depth, so the next row can close a layer at
						// this row's depth.
						if (value.HasValue)
						{
							num = value.Value;
						}
					}
					QuadriAttributeSet quadriAttributeSet2 = null;
					// text6 is declared outside the loop and keeps an earlier row's code when this
					// row does not assign it. That carried code can also cause a sub-list item to
					// be created here.
					if (flag4 && (flag6 || text6 != null || !string.IsNullOrEmpty(text8)))
					{
						QuadriListAttribute quadriListAttribute3 = AddListAttribute(quadriAttributeSet, methodProperties.DataSubListTypeRegistryId);
						if (quadriListAttribute3 == null)
						{
							// If the sub-list cannot be created, the rest of this row is skipped.
							// Its struct item or part feature is already in place by then.
							continue;
						}
						quadriAttributeSet2 = AddListAttributeItem(quadriListAttribute3);
					}
					if (flag6)
					{
						// The raw reading is written as the depth, not the height-converted value.
						ImportAttribute((!flag4) ? quadriAttributeSet : quadriAttributeSet2, methodProperties.DepthAttributeId, num11);
					}
					// With the string overload, a null or blank code removes any existing soil
					// attribute instead of writing one.
					ImportAttribute(flag4 ? quadriAttributeSet2 : quadriAttributeSet, methodProperties.SoilTypeAttributeId, text6);
					if (!string.IsNullOrWhiteSpace(text9))
					{
						ImportAttribute(flag4 ? quadriAttributeSet2 : quadriAttributeSet, methodProperties.ObservationRemarkAttributeId, text9);
					}
					// Per-row copies, so the "HP" change below does not alter the dictionaries
					// held by the method properties.
					Dictionary<int, int> dictionary2 = new Dictionary<int, int>(methodProperties.IntListAttributeColumns);
					Dictionary<int, int> dictionary3 = new Dictionary<int, int>(methodProperties.DoubleListAttributeColumns);
					foreach (KeyValuePair<int, Tuple<int, string>> boolListAttributeColumn in methodProperties.BoolListAttributeColumns)
					{
						bool flag8 = string.Equals(infraFileRow2.TryGetString(boolListAttributeColumn.Key), boolListAttributeColumn.Value.Item2, StringComparison.CurrentCultureIgnoreCase);
						// For method code "HP", when column 3 matches the configured text
						// case-insensitively, column 1 is read as a double into that entry's
						// attribute instead of as an integer. Other bool columns have no effect
						// here.
						if (methodProperties.InfraFileCode == "HP" && boolListAttributeColumn.Key == 3 && flag8)
						{
							dictionary2.Remove(1);
							dictionary3[1] = boolListAttributeColumn.Value.Item1;
						}
					}
					foreach (KeyValuePair<int, int> textListAttributeColumn in methodProperties.TextListAttributeColumns)
					{
						ImportAttribute(quadriAttributeSet, textListAttributeColumn.Value, infraFileRow2.TryGetString(textListAttributeColumn.Key));
					}
					foreach (KeyValuePair<int, int> item2 in dictionary2)
					{
						// Integers are parsed as long first. Values below int.MaxValue are written
						// as int, and larger ones go through the double path, which rounds them
						// into an int attribute or stores them in a double attribute.
						long? num12 = infraFileRow2.TryLong(item2.Key);
						if (num12.HasValue)
						{
							if (num12.Value < 2147483647L)
							{
								ImportAttribute(quadriAttributeSet, item2.Value, (int)num12.Value);
							}
							else
							{
								ImportAttribute(quadriAttributeSet, item2.Value, (double?)num12.Value);
							}
							continue;
						}
						// Text that only parses as a double goes through Convert.ToInt32, which
						// rounds to the nearest even integer: 3.6 gives 4 and 2.5 gives 2.
						double? num13 = infraFileRow2.TryDouble(item2.Key);
						if (num13.HasValue)
						{
							ImportAttribute(quadriAttributeSet, item2.Value, Convert.ToInt32(num13.Value));
						}
					}
					foreach (KeyValuePair<int, int> item3 in dictionary3)
					{
						// Double columns fall back to a long parse. The resulting value is passed
						// through the method's ConvertUnits for its column before it is written.
						double? num14 = infraFileRow2.TryDouble(item3.Key);
						if (!num14.HasValue)
						{
							long? num15 = infraFileRow2.TryLong(item3.Key);
							num14 = ((!num15.HasValue) ? ((double?)null) : ((double?)num15.Value));
						}
						ImportAttribute(quadriAttributeSet, item3.Value, methodProperties.ConvertUnits(item3.Key, num14));
					}
					foreach (KeyValuePair<int, int> dateListAttributeColumn in methodProperties.DateListAttributeColumns)
					{
						ImportAttribute(quadriAttributeSet, dateListAttributeColumn.Value, infraFileRow2.TryDate(dateListAttributeColumn.Key));
					}
					// These columns go to the investigation feature itself and are written on
					// every row. A later row with a parsed double overwrites an earlier one, and a
					// blank text cell removes the attribute.
					foreach (KeyValuePair<int, int> doubleAttributeColumn in methodProperties.DoubleAttributeColumns)
					{
						ImportAttribute(attributes, doubleAttributeColumn.Value, infraFileRow2.TryDouble(doubleAttributeColumn.Key));
					}
					foreach (KeyValuePair<int, int> textAttributeColumn in methodProperties.TextAttributeColumns)
					{
						ImportAttribute(attributes, textAttributeColumn.Value, infraFileRow2.TryGetString(textAttributeColumn.Key));
					}
					// The flag is true when the method's file code equals the configured code, so
					// it is the same on every row.
					foreach (KeyValuePair<int, string> boolTypeAttribute in methodProperties.BoolTypeAttributes)
					{
						bool value2 = string.Equals(methodProperties.InfraFileCode, boolTypeAttribute.Value, StringComparison.CurrentCultureIgnoreCase);
						ImportAttribute(attributes, boolTypeAttribute.Key, value2);
					}
					foreach (KeyValuePair<string, int> labValueAttribute in methodProperties.LabValueAttributes)
					{
						// Lab values come from the LB pairs collected above and are parsed with
						// the invariant culture, so "1.9" gives 1.9. Keys that are missing or do
						// not parse are skipped.
						if (dictionary.TryGetValue(labValueAttribute.Key, out string value3) && double.TryParse(value3, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double result))
						{
							ImportAttribute((!flag4) ? quadriAttributeSet : quadriAttributeSet2, labValueAttribute.Value, result);
						}
					}
					// A lab remark id of 0, or a null or blank remark, writes nothing.
					ImportAttribute((!flag4) ? quadriAttributeSet : quadriAttributeSet2, methodProperties.LabRemarkTyperegistryId, text8?.TrimEnd());
					if (flag2 && sortedDictionary.Count != 0)
					{
						try
						{
							// The granularity list hangs on the row's own attribute set, not on
							// the sub-list item. Its entries follow ascending screen size.
							QuadriListAttribute quadriListAttribute4 = quadriAttributeSet.EnsureAttribute(methodProperties.GranularityListRegistryId) as QuadriListAttribute;
							foreach (KeyValuePair<double, double> item4 in sortedDictionary)
							{
								QuadriAttributeSet subAttributes = (quadriListAttribute4.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
								ImportAttribute(subAttributes, FeatureCatalog.SoilTestPartGranularityDataScreenSize, item4.Key);
								ImportAttribute(subAttributes, FeatureCatalog.SoilTestPartGranularityDataPenetration, item4.Value);
							}
						}
						catch (Exception ex2)
						{
							_log.Error("Granularity list import failed : ", ex2);
						}
					}
				}
				catch (Exception ex3)
				{
					// A failing row is logged and the loop continues with the next row.
					_log.Error("Sounding " + methodProperties.Name + " data row " + infraFileRow2?.ToString() + " import failed : ", ex3);
				}
			}
			// Closes the layers still open after the last row, ending them at the last usable
			// depth.
			if (flag)
			{
				AddSoilPoint(soilPoints, text, SoilAttributeName, sounding, num2, value, num);
				AddSoilPoint(soilPoints, text2, SoilTypeAttributeName, sounding, num3, value, num);
				AddSoilPoint(soilPoints, text3, SoilGroupAttributeName, sounding, num4, value, num);
			}
		}

		/// <summary>
		/// Returns null after logging when the attribute cannot be created, or when it is not a
		/// list.
		/// </summary>
		private QuadriListAttribute AddListAttribute(QuadriAttributeSet attributes, int listAttributeRegistryId)
		{
			try
			{
				return attributes.EnsureAttribute(listAttributeRegistryId) as QuadriListAttribute;
			}
			catch (Exception ex)
			{
				_log.Error("List attribute " + listAttributeRegistryId + " creation failed : ", ex);
				return null;
			}
		}

		/// <summary>
		/// Returns null after logging when the new item cannot be created, or when it is not a
		/// struct.
		/// </summary>
		private QuadriAttributeSet AddListAttributeItem(QuadriListAttribute listAttribute)
		{
			try
			{
				return (listAttribute.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
			}
			catch (Exception ex)
			{
				_log.Error("List attribute item creation failed : ", ex);
				return null;
			}
		}

		/// <summary>
		/// Groups point lists by surface code. A new code gets an empty group first. Each call then
		/// adds a one- or two-point list under the same depth rule as AddSoilPoint. Returns false
		/// only for a null code.
		/// </summary>
		private bool AddSoilSurfacePoints(Dictionary<string, List<List<Point3D>>> soilSurfacePoints, string surfaceCode, Sounding sounding, double previousDepth, double? depth, double pointDepth)
		{
			if (surfaceCode == null)
			{
				return false;
			}
			if (!soilSurfacePoints.TryGetValue(surfaceCode, out List<List<Point3D>> value))
			{
				value = new List<List<Point3D>>();
				soilSurfacePoints[surfaceCode] = value;
			}
			List<Point3D> list = new List<Point3D>();
			list.Add(sounding.GetPoint(previousDepth));
			if (depth.HasValue && Math.Abs(depth.Value - previousDepth) > 0.001)
			{
				list.Add(sounding.GetPoint(pointDepth));
			}
			value.Add(list);
			return true;
		}

		/// <summary>
		/// The symbol sits at the layer start. The line end is added only when depth is known and
		/// lies more than 0.001 from the start. The test uses depth, but the end point uses
		/// pointDepth. A true result tells the caller to move the layer start.
		/// </summary>
		private bool AddSoilPoint(List<SoilPoint> soilPoints, string soilCode, string soilCodeAttributeName, Sounding sounding, double previousDepth, double? depth, double pointDepth)
		{
			if (soilCode == null)
			{
				return false;
			}
			Point3D symbolPt = sounding.GetPoint(previousDepth);
			SoilPoint soilPoint = new SoilPoint(soilCode, soilCodeAttributeName, symbolPt);
			if (depth.HasValue && Math.Abs(depth.Value - previousDepth) > 0.001)
			{
				soilPoint.LineEndPt = sounding.GetPoint(pointDepth);
			}
			soilPoints.Add(soilPoint);
			return true;
		}

		/// <summary>
		/// Places the method code at depth 0 of the sounding, using the investigation-method
		/// attribute name.
		/// </summary>
		private bool AddInvestigationPoint(List<SoilPoint> investigationSymbolPoints, Sounding sounding)
		{
			if (sounding.Method == null)
			{
				return false;
			}
			Point3D symbolPt = sounding.GetPoint(0.0);
			SoilPoint soilPoint = new SoilPoint(sounding.Method, InvestigationMethodAttributeName, symbolPt);
			investigationSymbolPoints.Add(soilPoint);
			return true;
		}

		/// <summary>
		/// No symbol is made without a termination code or last depth, or when the method uses
		/// absolute heights. Otherwise the code is placed at the last depth and the method code is
		/// kept on the symbol.
		/// </summary>
		private bool AddTerminationPoint(List<SoilPoint> terminationPoints, Sounding sounding)
		{
			if (sounding.Termination == null || !sounding.LastDepth.HasValue || sounding.MethodProperties.HasAbsoluteHeights)
			{
				return false;
			}
			Point3D symbolPt = sounding.GetPoint(sounding.LastDepth.Value);
			SoilPoint soilPoint = new SoilPoint(sounding.Termination, TerminationCodeAttributeName, symbolPt);
			soilPoint.MethodCode = sounding.Method;
			terminationPoints.Add(soilPoint);
			return true;
		}

		/// <summary>
		/// Fills the investigation feature from the sounding's header data and its drilled points.
		/// Any exception is logged and yields false, but ImportSounding ignores that result.
		/// </summary>
		private bool ImportBoreHoleInvestigation(QuadriFeatureItem featureItem, Sounding sounding, string fileName)
		{
			try
			{
				QuadriAttributeSet attributes = featureItem.Attributes;
				QuadriSpatialAttributeSet spatialAttributes = featureItem.SpatialAttributes;
				// A null CoordsId still adds the parentheses. For example, "PA", "K12" and a null
				// CoordsId give "PA K12()".
				featureItem.Name = sounding.MethodProperties.Name + " " + sounding.Id + "(" + sounding.CoordsId + ")";
				// Azimuth is written only when it is non-zero beyond 0.0001, and inclination only
				// when it differs from 90 by more than 0.0001.
				if (Math.Abs(sounding.Azimuth) > 0.0001)
				{
					ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationAzimuth, sounding.Azimuth);
				}
				if (Math.Abs(sounding.Inclination - 90.0) > 0.0001)
				{
					ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationInclination, sounding.Inclination);
				}
				ImportAttribute(attributes, FeatureCatalog.Description, featureItem.Name);
				ImportAttribute(attributes, FeatureCatalog.BoringLength, sounding.MaxDepth);
				ImportAttribute(attributes, FeatureCatalog.CultureCode, 246);
				// This is the height difference between the position and the last drilled point.
				// An empty Points list makes Last throw, which ends up in the catch below.
				ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationDepthFromPosition, sounding.Position.Z - sounding.Points.Last().Z);
				ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationGroundWaterDepth, sounding.GroundWaterDepth);
				ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationInvestigationDate, sounding.Date);
				ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationMethodCode, sounding.MethodProperties.QuadriCode);
				ImportAttribute(attributes, FeatureCatalog._BoreHoleInvestigationTerminationCode, sounding.TerminationCode);
				QuadriAttributeSet subAttributes = (attributes.EnsureAttribute(FeatureCatalog._BoreHoleInvestigationRawDataInfoTypeID) as QuadriStructAttribute).SubAttributes;
				ImportAttribute(subAttributes, FeatureCatalog._BoreHoleInvestigationRawDataInfoFilename, fileName);
				// The administrative entry is created only for a non-blank organization. An owner
				// is appended, as in "Org - Owner".
				if (!string.IsNullOrWhiteSpace(sounding.Organization))
				{
					QuadriAttributeSet subAttributes2 = ((attributes.EnsureAttribute(FeatureCatalog._BoreHoleInvestigationAdministrativeMattersList) as QuadriListAttribute).List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
					string value = sounding.Organization;
					if (!string.IsNullOrWhiteSpace(sounding.Owner))
					{
						value = value + " - " + sounding.Owner;
					}
					ImportAttribute(subAttributes2, FeatureCatalog._BoreHoleInvestigationAdministrativeMattersOrganisationName, value);
				}
				QuadriAttributeSet subAttributes3 = (attributes.EnsureAttribute(FeatureCatalog._BoreHoleInvestigationPreBoringTypeID) as QuadriStructAttribute).SubAttributes;
				ImportAttribute(subAttributes3, FeatureCatalog._BoreHoleInvestigationPreBoringStartDepth, sounding.StartDepth);
				ImportAttribute(subAttributes3, FeatureCatalog._BoreHoleInvestigationPreBoringPreboringMethod, sounding.StartMethod);
				ImportAttribute(spatialAttributes, FeatureCatalog.Point, sounding.Position);
				// The curve uses all drilled points. With fewer than two points, the line-string
				// overload writes nothing.
				LineString3D lineString3D = new LineString3D();
				lineString3D.AddRange(sounding.Points);
				ImportAttribute(spatialAttributes, FeatureCatalog._BoreHoleInvestigationDrilledCurve, lineString3D);
			}
			catch (Exception ex)
			{
				_log.Error("BoreHoleInvestigation import failed : ", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only groundwater-measurement investigations get tube data; every other type returns
		/// false at once. A null array gives null values, which write nothing. An array too short
		/// for an index throws, and that is logged with a false result.
		/// </summary>
		private bool ImportWaterTubeData(QuadriFeatureItem featureItem, Sounding sounding)
		{
			if (sounding.MethodProperties.TypeRegistryId != FeatureCatalog.GroundwaterMeasurementTypeID)
			{
				return false;
			}
			try
			{
				QuadriAttributeSet attributes = featureItem.Attributes;
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementTopOfTube, sounding.WaterTubeLevels?[0]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementTopOfShieldTube, sounding.WaterTubeLevels?[2]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementManholeCoverLevel, sounding.WaterTubeLevels?[3]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementTubeTopStructure, SoundingMethodProperties.GetWaterTubeTopStructure(sounding.WaterTubeStructure?[0]));
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementFilterLength, sounding.WaterTubeFilterLength);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementFilterType, sounding.WaterTubeStructure?[1]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementTubeSize, sounding.WaterTubeStructure?[2]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementTubeMaterial, sounding.WaterTubeStructure?[3]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementIsLocked, sounding.WaterTubeIsLocked);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementLockOwner, sounding.WaterTubeInfo?[2]);
				ImportAttribute(attributes, FeatureCatalog.GroundwaterMeasurementInstaller, sounding.WaterTubeInfo?[3]);
			}
			catch (Exception ex)
			{
				_log.Error("WaterTubeData import failed : ", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the flag only when the ensured attribute is boolean.
		/// </summary>
		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, bool value)
		{
			if (id != 0 && attributeSet.EnsureAttribute(id) is QuadriBoolAttribute quadriBoolAttribute)
			{
				quadriBoolAttribute.SetValue(value);
			}
		}

		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, int? value)
		{
			if (value.HasValue)
			{
				ImportAttribute(attributeSet, id, value.Value);
			}
		}

		/// <summary>
		/// Dispatches on the attribute's kind. A boolean gets value != 0, an int is set when it
		/// differs or when the value is 0, an enum is matched by legal value, and a double gets the
		/// value converted. Other kinds are left as they are.
		/// </summary>
		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, int value)
		{
			if (id == 0)
			{
				return;
			}
			QuadriBaseAttribute quadriBaseAttribute = attributeSet.EnsureAttribute(id);
			if (quadriBaseAttribute is QuadriBoolAttribute quadriBoolAttribute)
			{
				quadriBoolAttribute.SetValue(value != 0);
			}
			else if (quadriBaseAttribute is QuadriIntAttribute quadriIntAttribute)
			{
				if (quadriIntAttribute.Value != value || value == 0)
				{
					quadriIntAttribute.SetValue(value);
				}
			}
			else if (quadriBaseAttribute is QuadriEnumAttribute enumAttribute)
			{
				ImportAttribute(enumAttribute, value);
			}
			else if (quadriBaseAttribute is QuadriDoubleAttribute quadriDoubleAttribute)
			{
				quadriDoubleAttribute.SetValue((double)value);
			}
		}

		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, double? value)
		{
			if (value.HasValue)
			{
				ImportDoubleAttribute(attributeSet, id, value.Value);
			}
		}

		/// <summary>
		/// A double attribute is set only when its value differs. An int attribute gets the value
		/// rounded away from zero, so 2.5 gives 3 and -2.5 gives -3. An equal double, or any other
		/// kind of attribute, ends with no change.
		/// </summary>
		internal void ImportDoubleAttribute(QuadriAttributeSet attributeSet, int id, double value)
		{
			if (id == 0)
			{
				return;
			}
			QuadriBaseAttribute quadriBaseAttribute = attributeSet.EnsureAttribute(id);
			if (quadriBaseAttribute is QuadriDoubleAttribute quadriDoubleAttribute && quadriDoubleAttribute.Value != value)
			{
				quadriDoubleAttribute.SetValue(value);
			}
			else
			{
				int value2 = (int)Math.Round(value, MidpointRounding.AwayFromZero);
				if (quadriBaseAttribute is QuadriIntAttribute quadriIntAttribute)
				{
					quadriIntAttribute.SetValue(value2);
				}
			}
		}

		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, DateTime? value)
		{
			if (value.HasValue)
			{
				ImportAttribute(attributeSet, id, value.Value);
			}
		}

		internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, DateTime value)
		{
			if (id != 0 && attributeSet.EnsureAttribute(id) is QuadriDateTimeAttribute quadriDateTimeAttribute)
			{
				quadriDateTimeAttribute.SetValue(value);
			}
		}

		/// <summary>
		/// Selects the first legal value whose integer value matches. If the matching value is
		/// already selected, that entry is passed over and nothing changes.
		/// </summary>
		internal void ImportAttribute(QuadriEnumAttribute enumAttribute, int value)
		{
			foreach (QuadriEnumValue legalValue in enumAttribute.LegalValues)
			{
				if (value == (int)legalValue.GetValue() && enumAttribute.ValueId != legalValue.Id)
				{
					enumAttribute.ValueId = legalValue.Id;
					break;
				}
			}
		}

		/// <summary>
		/// A null set or id 0 does nothing. A blank value removes any existing attribute. A string
		/// attribute is set when it differs, and an enum gets the legal value whose text matches
		/// exactly.
		/// </summary>
		private void ImportAttribute(QuadriAttributeSet attributeSet, int id, string value)
		{
			if (id == 0 || attributeSet == null)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(value))
			{
				if (attributeSet.TryGetAttribute(id, out QuadriBaseAttribute _))
				{
					attributeSet.DeleteAttribute(id);
				}
				return;
			}
			QuadriBaseAttribute quadriBaseAttribute = attributeSet.EnsureAttribute(id);
			if (quadriBaseAttribute is QuadriStringAttribute quadriStringAttribute && quadriStringAttribute.Value != value)
			{
				quadriStringAttribute.SetValue(value);
			}
			else if (!string.IsNullOrEmpty(value) && quadriBaseAttribute is QuadriEnumAttribute quadriEnumAttribute)
			{
				foreach (QuadriEnumValue legalValue in quadriEnumAttribute.LegalValues)
				{
					if (value == (string)legalValue.GetValue() && quadriEnumAttribute.ValueId != legalValue.Id)
					{
						quadriEnumAttribute.ValueId = legalValue.Id;
						break;
					}
				}
			}
		}

		/// <summary>
		/// A new spatial attribute is created on each call. Its first point is reused if present,
		/// or created otherwise, and then moved to the given position.
		/// </summary>
		internal void ImportAttribute(QuadriSpatialAttributeSet spatialAttributeSet, int attributeTypeId, Point3D point3D)
		{
			QuadriBaseSpatialAttribute quadriBaseSpatialAttribute = spatialAttributeSet.CreateNewAttribute(attributeTypeId);
			QuadriPointSet quadriPointSet = (quadriBaseSpatialAttribute as QuadriPoint3DAttribute).Points;
			QuadriPoint quadriPoint = (quadriPointSet.Count > 0) ? quadriPointSet.GetPointAt(0) : quadriPointSet.CreatePoint(quadriBaseSpatialAttribute.SpatialAttributeType);
			quadriPoint.UpdatePoint3D(point3D);
		}

		/// <summary>
		/// Line strings with fewer than two points are ignored, and only curve attributes are
		/// filled; the first curve is reused when one exists.
		/// </summary>
		internal void ImportAttribute(QuadriSpatialAttributeSet spatialAttributeSet, int attributeTypeId, LineString3D lineString3D)
		{
			if (lineString3D.Count >= 2)
			{
				QuadriBaseSpatialAttribute quadriBaseSpatialAttribute = spatialAttributeSet.CreateNewAttribute(attributeTypeId);
				if (quadriBaseSpatialAttribute is QuadriCurve3DAttribute)
				{
					QuadriCurveSet quadriCurveSet = (quadriBaseSpatialAttribute as QuadriCurve3DAttribute).Curves;
					QuadriCurve quadriCurve = (quadriCurveSet.Count <= 0) ? quadriCurveSet.CreateCurve(quadriBaseSpatialAttribute.SpatialAttributeType) : quadriCurveSet.GetCurveAt(0);
					quadriCurve.SetLineString3D(lineString3D);
				}
			}
		}

		/// <summary>
		/// Writes only when the feature type declares this attribute and the value is non-blank. A
		/// new attribute is created for each call.
		/// </summary>
		private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, string value)
		{
			if (!string.IsNullOrWhiteSpace(value) && !(feature.FeatureType.AttributeTypes.Find(attributeTypeId) == null))
			{
				((QuadriStringAttribute)feature.Attributes.CreateNewAttribute(attributeTypeId)).Value = value;
			}
		}

		private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, DateTime value)
		{
			if (!(feature.FeatureType.AttributeTypes.Find(attributeTypeId) == null))
			{
				((QuadriDateTimeAttribute)feature.Attributes.CreateNewAttribute(attributeTypeId)).DateTime = value;
			}
		}

		private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, double value)
		{
			if (!(feature.FeatureType.AttributeTypes.Find(attributeTypeId) == null))
			{
				((QuadriDoubleAttribute)feature.Attributes.CreateNewAttribute(attributeTypeId)).Value = value;
			}
		}

		/// <summary>
		/// Sets int attributes directly and matches enum attributes through their legal values.
		/// Other kinds are left unset.
		/// </summary>
		private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, int value)
		{
			if (!(feature.FeatureType.AttributeTypes.Find(attributeTypeId) == null))
			{
				QuadriBaseAttribute quadriBaseAttribute = feature.Attributes.CreateNewAttribute(attributeTypeId);
				if (quadriBaseAttribute is QuadriIntAttribute quadriIntAttribute)
				{
					quadriIntAttribute.SetValue(value);
				}
				else if (quadriBaseAttribute is QuadriEnumAttribute enumAttribute)
				{
					ImportAttribute(enumAttribute, value);
				}
			}
		}
	}
}
