/*
 * Imports a loaded InfraModel transfer file into a Quadri feature set. Plan features are imported
 * first, then pipe-network structures and pipes, and each becomes a LandXml feature carrying a
 * name, description, infra code and a list of generic name/value attributes. Line geometry is
 * stored as a curve, and where a cross-section is known a swept solid is generated in a temporary
 * feature set and copied back onto the feature. The logger and progress item set in the
 * constructor are shared by every pass, and the progress range is restarted at the start of each
 * pass.
 */
namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Beldalio.Core;
    using Beldalio.Core.Modeler.Extrusion;
    using Cyvovo.Core.Math;
    using Cyvovo.Core.Model;
    using Cyvovo.Core.UI.Progress;
    using Cyvovo.Beldalio.Core;

    internal class InfraModelImporter
    {
        public InfraModelImporter(log4net.ILog log, IProgressItem progressItem)
        {
            _log = log;
            _progressItem = progressItem;
        }

        /// <summary>
        /// Import a DGXML InfraModel from a .dgm file
        /// Only support for v1.42 IM and the pipes responsibility profile for now
        /// </summary>
        /// <param name="transferFileName"> Path to the dgm transfer file </param>
        /// <param name="features"> Quadri FeatureSet to import features into </param>
        internal bool Import(string transferFileName, QuadriFeatureSet features)
        {
            try
            {
                // The file must be loaded before its timestamp, plan features or pipe networks are
                // read. Any exception from loading or reading ends the whole import with false.
                var infraModel = new InfraModelFile(_log);

                // Read the file
                infraModel.Load(transferFileName);
                // A missing timestamp is allowed; each created feature then falls back to the
                // current time as its version start date.
                var validFrom = infraModel.TimeStamp;

                var planFeatures = infraModel.ReadPlanFeatures();
                // The plan pass runs first and the pipe pass runs after it. Both passes catch
                // their own exceptions, so Import returns false only when loading or reading
                // throws.
                ImportPlanFeatures(features, planFeatures, validFrom);

                var pipeNetworks = infraModel.ReadPipeNetworks();
                ImportPipeNetworks(features, pipeNetworks, validFrom);
            }
            catch (Exception e)
            {
                _log.Error("Import failed : ", e);
                return false;
            }

            return true;
        }

        private bool ImportPipeNetworks(QuadriFeatureSet features, PipeNetworks pipeNetworks, DateTime? validFrom)
        {
            if (features == null) return false;
            // A file without pipe networks is not an error, so the method reports success without
            // touching the progress item.
            if (pipeNetworks == null) return true;

            try
            {
                _log.Info("Importing pipe networks");
                // One progress step is planned per structure and per pipe across all networks. For
                // example, networks holding 3 and 4 structures plus 5 pipes give 12 steps.
                _progressItem.StartProcess(pipeNetworks.Structures.Values.Sum(s => s.LongCount()) + pipeNetworks.Pipes.Values.Sum(p => p.LongCount()));
                _progressItem.SetMessage("Importing pipe networks");

                var name = pipeNetworks.Name;
                var importedPipes = 0;
                var importedStructures = 0;

                // Structures and pipes are looked up by network name. A network with no entry in
                // either dictionary is skipped for that element kind.
                foreach (var networkName in pipeNetworks.Networks)
                {
                    // Import structures
                    if (pipeNetworks.Structures.TryGetValue(networkName, out var structures))
                    {
                        _log.Info("Importing " + structures?.Count + " network " + networkName + " structs.");
                        foreach (var structure in structures)
                        {
                            try
                            {
                                // Create feature in QuadriSet
                                var item = CreateLandXmlFeature(features, structure.Name, validFrom);

                                // A structure with a center line gets a curve plus a solid swept
                                // about the line's center. A structure with only a position gets a
                                // single point. A structure with neither still gets its
                                // attributes.
                                if (structure.CenterLine != null)
                                {
                                    ImportGeometry(features, item,
                                        structure.CenterLine, structure.InnerDimension, structure.InnerWidth, structure.Thickness, PipeNetworkElement.ReferenceLocation.Center);
                                }
                                else if (structure.Position != null)
                                {
                                    ImportGeometry(item, (Point3D) structure.Position);
                                }
                                ImportAttributes(item, structure.Name, structure.Desc, structure.IMInfo.InfraCode, structure.GenericAttributes);
                                importedStructures++;
                            }
                            catch (Exception e)
                            {
                                _log.Error("Pipe network " + networkName + " struct " + structure.Name + " import failed : " + e.Message);
                                // Continuing here also skips PerformStep, so a failed structure
                                // logs its error and the loop moves on without advancing progress.
                                continue;
                            }

                            _progressItem.PerformStep();
                        }
                    }

                    // Import  pipes
                    if (pipeNetworks.Pipes.TryGetValue(networkName, out var pipes))
                    {
                        _log.Info("Importing " + pipes?.Count + " network " + networkName + " pipes.");                        
                        foreach (var pipe in pipes)
                        {
                            try
                            {
                                var item = CreateLandXmlFeature(features, pipe.Name, validFrom);
                                // A cross-section is only given for circular or rectangular pipes,
                                // and only rectangular pipes also get a width. For example, a
                                // circular pipe passes InnerDimension with a null width, while any
                                // other shape passes a null dimension, which leaves the pipe as a
                                // curve without a solid.
                                var innerDiameter = pipe.PipeShapeType is Pipe.PipeShape.Circular or Pipe.PipeShape.Rectangular ? pipe.InnerDimension : null;                                
                                var innerWidth = pipe.PipeShapeType is Pipe.PipeShape.Rectangular ? pipe.InnerWidth : null;
                                ImportGeometry(features, item, 
                                    pipe.ReferenceLine, innerDiameter, innerWidth, pipe.Thickness, pipe.RefLocation);
                                ImportAttributes(item, pipe.Name, pipe.Desc, pipe.IMInfo.InfraCode, pipe.GenericAttributes);
                                importedPipes++;
                            }
                            catch (Exception e)
                            {
                                _log.Error("Pipe network " + networkName + " pipe " + pipe.Name + " import failed : " + e.Message);
                                continue;
                            }

                            _progressItem.PerformStep();
                        }
                    }
                }

                _log.Info("Imported " + importedPipes + " pipes, " + importedStructures + " structs.");
            }
            catch(Exception e)
            {
                _log.Error("Pipe networks import failed : " + e.Message);
                return false;
            }
            return true;
        }

        private bool ImportPlanFeatures(QuadriFeatureSet features, List<PlanFeature> planFeatures, DateTime? validFrom)
        {
            if (features == null) return false;
            if (planFeatures == null || planFeatures.Count == 0) return true;

            _log.Info("Importing " + planFeatures?.Count + " plan features");
            var importedCount = 0;
            try
            {
                // The plan pass has its own progress range: one step per plan feature.
                _progressItem.StartProcess(planFeatures.LongCount());
                _progressItem.SetMessage("Importing plan features");
                foreach (var planFeature in planFeatures)
                {
                    try
                    {
                        var item = CreateLandXmlFeature(features, planFeature.Name, validFrom);
                        // Two or more points form a polyline. Otherwise the single Position, if
                        // present, is stored as a point.
                        if (planFeature.Points.Count > 1)
                        {
                            var lineString = new LineString3D();
                            lineString.AddRange(planFeature.Points);
                            // A null inner dimension and an Unknown reference location stop
                            // ImportGeometry from sweeping, so plan features only ever get a
                            // curve.
                            ImportGeometry(features, item, lineString, null, 0, 0, PipeNetworkElement.ReferenceLocation.Unknown);
                        }
                        else if (planFeature.Position != null)
                        {
                            ImportGeometry(item, planFeature.Position.Value);
                        }
                        ImportAttributes(item, planFeature.Name, planFeature.Desc, planFeature.IMInfo.InfraCode, planFeature.GenericAttributes);
                        importedCount++;
                    }
                    catch (Exception e)
                    {
                        _log.Error("Plan feature " + planFeature.Name + " import failed : ", e);
                        // Unlike the pipe passes, the first failing plan feature ends the whole
                        // plan pass with false, and the remaining plan features are not imported.
                        return false;
                    }

                    _progressItem.PerformStep();
                }
            }
            catch(Exception e)
            {
                _log.Error("Plan features import init failed : ", e);
                return false;
            }


            _log.Info("Imported " + importedCount + " plan features.");
            return true;
        }

        /// <summary>
        /// Sweeps a profile along the curves of featureToFollow and writes the result into
        /// outputFeatures. Returns false when the sweep reports any errors or throws.
        /// </summary>
        private bool GenerateSolids(QuadriFeatureSet outputFeatures, QuadriFeatureSet featureToFollow, 
            double innerDiameter, double? innerWidth, double thickness, PipeNetworkElement.ReferenceLocation refLocation)
        {
            // A null width is passed as width 0 with the following flag set to 0. A given width
            // sets that flag to 1. The reference location is passed as its integer value, and the
            // remaining options are fixed.
            var uiSelection = new SweepUISelection(featureToFollow, outputFeatures.Project.GetCompleteFeatureTypeSet(), innerDiameter, 
                innerWidth == null ? 0 : (double)innerWidth, thickness, innerWidth == null ? 0 : 1, (int)refLocation, false, false, null, true, null, null, null, null, false,
                null, null, null, null, null, null, null, null, null, null, null, false);

            var createEndFaces = false;

            var outputSet = new List<int>();
            var errorList = new List<KeyValuePair<string, int>>();
            try
            {
                // The sweep returns its errors as a list of key/value pairs instead of throwing.
                // Every entry is logged, and any entry at all makes the result false.
                errorList = CreateSweepWrapper.CreateSweep(outputFeatures, uiSelection, outputSet, createEndFaces, _progressItem);

                if (errorList.Count != 0)
                {
                    foreach (var error in errorList) _log.Error("Error in extrusion : " + error.Key + " : " + error.Value);
                    return false;
                }
            }
            catch (Exception e)
            {
                _log.Error("Extrusion failed : " + e.Message);
                return false;
            }


            return true;
        }


        /// <summary>
        /// Stores the reference line as the feature's curve attribute. When both a cross-section
        /// and a known reference location are given, the method also sweeps a solid and copies its
        /// spatial attributes onto the same feature.
        /// </summary>
        private void ImportGeometry(QuadriFeatureSet features, QuadriFeatureItem landXMLFeatureItem, 
            LineString3D referenceLine, double? innerDimension, double? innerWidth, double thickness, PipeNetworkElement.ReferenceLocation refLocation)
        {
            // Without a reference line nothing is added, not even the solid.
            if (referenceLine == null) return;

            var spatialAttributeSet = landXMLFeatureItem.SpatialAttributes;
            ImportAttribute(spatialAttributeSet, TypeRegistry.LandXmlFeatureCurve, referenceLine);

            // Generate geometry (solids)
            if (innerDimension != null && refLocation != PipeNetworkElement.ReferenceLocation.Unknown)
            {
                // Create a sub featureseet with only this pipe for solid generation
                var subSet = features.Project.GetEmptyFeatureSet();
                subSet.AddItem(landXMLFeatureItem);

                // Create a sub featureset for solid output
                var outputFeatureSet = features.Project.GetEmptyFeatureSet();

                // Generate geometry on limited features
                GenerateSolids(outputFeatureSet, subSet, (double)innerDimension,
                     innerWidth, thickness, refLocation);

                // An empty output leaves the feature with only its curve, and this is logged as
                // info rather than as an error.
                if (outputFeatureSet.Count == 0)
                {
                    _log.Info("Solid generation produced no result.");
                }
                else
                {
                    // Only the first output feature's spatial attributes are copied onto the
                    // imported item.
                    var outSpatialAttributeSet = outputFeatureSet.GetItem(0).SpatialAttributes;
                    if (outSpatialAttributeSet != null && outSpatialAttributeSet.Count != 0)
                        spatialAttributeSet.CreateFromSpatialAttribute(outSpatialAttributeSet);
                }
                // remove subfeature set
                if (outputFeatureSet.IsDisposed() == false)
                {
                    outputFeatureSet.DeleteFeatures();
                    outputFeatureSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Stores a single position as a point spatial attribute.
        /// </summary>
        private void ImportGeometry(QuadriFeatureItem landXMLFeatureItem, Point3D point)
        {
            var spatialAttributeSet = landXMLFeatureItem.SpatialAttributes;
            ImportAttribute(spatialAttributeSet, TypeRegistry.LandXmlFeaturePoint, point);
        }

        /// <summary>
        /// Creates an empty LandXml feature in the target set, named after the source element.
        /// </summary>
        private QuadriFeatureItem CreateLandXmlFeature(QuadriFeatureSet features, 
            string name, DateTime? validFrom)
        {
            var item = features.CreateNewFeature(TypeRegistry.LandXmlFeature);

            item.Name = name;
            // When the file has no timestamp, each feature gets its own current time, so features
            // from one import can differ slightly.
            item.VersionStartDate = validFrom ?? DateTime.Now;

            return item;
        }

        /// <summary>
        /// Writes name, description and code through the feature-level string overload, which skips
        /// blank values and attribute types the feature type lacks. Then each generic tuple is
        /// appended as a new struct entry in the attribute list, holding Item1 as the name and
        /// Item2 as the value.
        /// </summary>
        private void ImportAttributes(QuadriFeatureItem landXMLFeatureItem, 
            string name, string desc, string code, List<Tuple<string, string>> attributeList)
        {
            ImportAttribute(landXMLFeatureItem, TypeRegistry.LandXmlFeatureObjectName, name);
            ImportAttribute(landXMLFeatureItem, TypeRegistry.LandXmlFeatureDescription, desc);
            ImportAttribute(landXMLFeatureItem, TypeRegistry.LandXmlFeatureFieldCode, code);

            var attributeListAttribute = landXMLFeatureItem.Attributes.EnsureAttribute(TypeRegistry.LandXmlFeatureAttributeList) as QuadriListAttribute;

            foreach (var attribute in attributeList)
            {
                var attributeSet = (attributeListAttribute.List.CreateNewAttribute() as QuadriStructAttribute).SubAttributes;
                ImportAttribute(attributeSet, TypeRegistry.LandXmlFeatureAttributeName, attribute.Item1);
                ImportAttribute(attributeSet, TypeRegistry.LandXmlFeatureAttributeLandXmlValue, attribute.Item2);
            }
        }

        /// <summary>
        /// An id of 0 means no attribute type and is ignored. An attribute that is not boolean is
        /// left unchanged.
        /// </summary>
        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, bool value)
        {
            if (id == 0) return;

            var ensuredAttribute = attributeSet.EnsureAttribute(id);
            if (!(ensuredAttribute is QuadriBoolAttribute attribute))
            {
                return;
            }

            attribute.SetValue(value);
        }

        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, int? value)
        {
            if (value.HasValue)
            {
                ImportAttribute(attributeSet, id, (int)value.Value);
            }
        }

        /// <summary>
        /// The write is routed by the attribute's actual kind: an int is stored directly, an enum
        /// is matched against its legal values, and a double receives the converted value. Any
        /// other kind is left unchanged.
        /// </summary>
        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, int value)
        {
            if (id == 0) return;

            var attribute = attributeSet.EnsureAttribute(id);
            if (attribute is QuadriIntAttribute intAttribute)
            {
                // A differing value is written, and 0 is always written even when it equals the
                // current value.
                if (intAttribute.Value != value || value == 0)
                {
                    intAttribute.SetValue(value);
                }
            }
            else if (attribute is QuadriEnumAttribute enumAttribute)
            {
                ImportAttribute(enumAttribute, value);
            }
            else if (attribute is QuadriDoubleAttribute doubleAttribute)
            {
                doubleAttribute.SetValue((double)value);
            }
        }

        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, double? value)
        {
            if (value.HasValue)
            {
                ImportDoubleAttribute(attributeSet, id, (double)value);
            }
        }

        internal void ImportDoubleAttribute(QuadriAttributeSet attributeSet, int id, double value)
        {
            if (id == 0) return;

            // The value is only set when it differs, so writing an equal value leaves the
            // attribute untouched.
            if (attributeSet.EnsureAttribute(id) is QuadriDoubleAttribute attribute &&
                attribute.Value != value)
            {
                attribute.SetValue(value);
            }
        }

        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, DateTime? value)
        {
            if (value.HasValue)
            {
                ImportAttribute(attributeSet, id, (DateTime) value);
            }
        }

        internal void ImportAttribute(QuadriAttributeSet attributeSet, int id, DateTime value)
        {
            if (id == 0) return;

            if (attributeSet.EnsureAttribute(id) is QuadriDateTimeAttribute attribute)
            {
                attribute.SetValue(value);
            }
        }

        /// <summary>
        /// Selects the first legal value whose integer equals value. If no legal value matches, or
        /// the match is already selected, the selection stays as it was.
        /// </summary>
        internal void ImportAttribute(QuadriEnumAttribute enumAttribute, int value)
        {
            foreach (var enumValue in enumAttribute.LegalValues)
            {
                if (value == (int) enumValue.GetValue() && enumAttribute.ValueId != enumValue.Id)
                {
                    enumAttribute.ValueId = enumValue.Id;
                    break;
                }
            }
        }

        /// <summary>
        /// A blank or whitespace string deletes an existing attribute instead of storing it. Any
        /// other string is written to a string attribute, or matched against an enum's legal string
        /// values.
        /// </summary>
        private void ImportAttribute(QuadriAttributeSet attributeSet, int id, string value)
        {
            if (id == 0 || attributeSet == null) return;

            if (string.IsNullOrWhiteSpace(value))
            {
                // Remove attribute
                if (attributeSet.TryGetAttribute(id, out var _))
                {
                    attributeSet.DeleteAttribute(id);
                }
            }
            else
            {
                var attribute = attributeSet.EnsureAttribute(id);
                // An equal string value also falls into the else branch, where the enum check
                // fails, so nothing changes.
                if (attribute is QuadriStringAttribute stringAttribute && stringAttribute.Value != value)
                {
                    stringAttribute.SetValue(value);
                }
                else
                {
                    if (attribute is QuadriEnumAttribute enumAttribute)
                    {
                        foreach (var enumValue in enumAttribute.LegalValues)
                        {
                            if (value == (string) enumValue.GetValue() && enumAttribute.ValueId != enumValue.Id)
                            {
                                enumAttribute.ValueId = enumValue.Id;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new point attribute of the given type. The first point the attribute already
        /// holds is reused, or one point is created, and its coordinates are then set.
        /// </summary>
        internal void ImportAttribute(QuadriSpatialAttributeSet spatialAttributeSet, int attributeTypeId, Point3D point3D)
        {
            QuadriBaseSpatialAttribute spatialAttribute = spatialAttributeSet.CreateNewAttribute(attributeTypeId);
            QuadriPointSet pointSet = (spatialAttribute as QuadriPoint3DAttribute).Points;
            QuadriPoint point;
            if (pointSet.Count > 0)
            {
                point = pointSet.GetPointAt(0);
            }
            else
            {
                point = pointSet.CreatePoint(spatialAttribute.SpatialAttributeType);
            }

            point.UpdatePoint3D(point3D);
        }

        internal void ImportAttribute(QuadriSpatialAttributeSet spatialAttributeSet, int attributeTypeId, LineString3D lineString3D)
        {
            // A line string with fewer than two vertices cannot form a curve, so no attribute is
            // added.
            if (lineString3D?.Count < 2)
            {
                return;
            }

            QuadriBaseSpatialAttribute spatialAttribute = spatialAttributeSet.CreateNewAttribute(attributeTypeId);
            // A new curve attribute's first curve is reused if present, or one curve is created,
            // and then its vertices are replaced with the line string.
            if (spatialAttribute is QuadriCurve3DAttribute)
            {
                QuadriCurveSet curveSet = (spatialAttribute as QuadriCurve3DAttribute).Curves;
                QuadriCurve curve;
                if (curveSet.Count > 0)
                {
                    curve = curveSet.GetCurveAt(0);
                }
                else
                {
                    curve = curveSet.CreateCurve(spatialAttribute.SpatialAttributeType);
                }

                curve.SetLineString3D(lineString3D);
            }
        }

        /// <summary>
        /// The attribute is only added when the feature's type defines it. Unlike the attribute-set
        /// overload, a blank value is simply skipped rather than deleting anything.
        /// </summary>
        private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;
            var attributeType = feature.FeatureType.AttributeTypes.Find(attributeTypeId);
            if (attributeType == null)
            {
                return;
            }

            // CreateNewAttribute adds a fresh attribute rather than ensuring an existing one.
            var attribute = feature.Attributes.CreateNewAttribute(attributeTypeId);
            var stringAttribute = attribute as QuadriStringAttribute;
            stringAttribute.Value = value;
        }

        private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, DateTime value)
        {
            var attributeType = feature.FeatureType.AttributeTypes.Find(attributeTypeId);
            if (attributeType == null)
            {
                return;
            }

            var attribute = feature.Attributes.CreateNewAttribute(attributeTypeId);
            var dateTimeAttribute = attribute as QuadriDateTimeAttribute;
            dateTimeAttribute.DateTime = value;
        }

        private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, double value)
        {
            var attributeType = feature.FeatureType.AttributeTypes.Find(attributeTypeId);
            if (attributeType == null)
            {
                return;
            }

            var attribute = feature.Attributes.CreateNewAttribute(attributeTypeId);
            var doubleAttribute = attribute as QuadriDoubleAttribute;
            doubleAttribute.Value = value;
        }

        /// <summary>
        /// An int is written to an int attribute or matched against an enum's legal values. Any
        /// other attribute kind is left unset.
        /// </summary>
        private void ImportAttribute(QuadriFeatureItem feature, int attributeTypeId, int value)
        {
            var attributeType = feature.FeatureType.AttributeTypes.Find(attributeTypeId);
            if (attributeType == null)
            {
                return;
            }

            var attribute = feature.Attributes.CreateNewAttribute(attributeTypeId);
            if (attribute is QuadriIntAttribute intAttribute)
            {
                intAttribute.SetValue(value);
            }
            else if (attribute is QuadriEnumAttribute enumAttribute)
            {
                ImportAttribute(enumAttribute, value);
            }
        }

        private log4net.ILog _log;
        private IProgressItem _progressItem;
    }
}
