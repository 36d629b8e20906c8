/*
 * Builds a LandXML/Inframodel document from the stabilization areas in the current drawing and
 * saves it as an XML file the user picks. Clicking the export button drives the whole run:
 * CreateInframodelFile writes the root header first, then a TIN surface for each distinct top or
 * bottom layer, then one pile group per area. Surface triangles come from GeoMapper output, or
 * else from Face or PolyFaceMesh entities on the layer. Pile groups read the area polyline, the
 * circles whose xdata owner handle matches the area, and the area's own settings. The form closes
 * only after the file is written.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ap = Autodesk.AutoCAD.ApplicationServices.Core;
using apw = Autodesk.AutoCAD.ApplicationServices;
using db = Autodesk.AutoCAD.DatabaseServices;
using ed = Autodesk.AutoCAD.EditorInput;
using ge = Autodesk.AutoCAD.Geometry;
using rxx = Autodesk.AutoCAD.Runtime;


namespace SolteVel.Stabilization
{
	public partial class frmInframodelExport : Form
	{
		#region Form event handlers

		private void txtEPSGCode_TextChanged(object sender, EventArgs e)
		{
			// A null EPSG name shows as "-", so the label is never left empty while the code is
			// typed.
			lblEPSGName.Text = EPSGName ?? "-";
		}

		private void btnExport_Click(object sender, EventArgs e)
		{
			try
			{
				// The form closes only when SaveInfraModelFile returns true; a cancelled dialog or
				// a failed write leaves it open so the user can retry.
				if (SaveInfraModelFile(CreateInframodelFile()))
				{
					Close();
				}
			}
			catch (Exception ex)
			{
				// Any exception thrown while building the document ends up here, so a partial
				// document is never saved.
				MessageBox.Show("Failed to create Inframodel file:\r\n" + ex.Message);
			}
		}

		#endregion

		#region Private methods

		private XDocument CreateInframodelFile()
		{
			XDocument document = new XDocument();
			XNamespace ns = "http://www.inframodel.fi/inframodel";
			XNamespace im = "http://im.inframodel.fi";

			// The header call must come first because it creates document.Root; the surface and
			// pile group steps add to Root and would fail on a document with no root.
			CreateInframodelHeaders(document, ns, im);
			CreateSurfaces(document, ns);
			CreatePileGroups(document, im);

			return document;
		}

		private void CreateInframodelHeaders(XDocument document, XNamespace ns, XNamespace im)
		{
			XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
			// schemaLocation is a space-separated list of pairs, each namespace followed by its
			// schema file, two pairs in all.
			string schemaLocations = string.Format("{0} {1} {2} {3}",
				ns.NamespaceName, "https://buildingsmart.fi/infra/schema/4.0.3/inframodel.xsd",
				im.NamespaceName, "https://buildingsmart.fi/infra/schema/4.0.3/im.xsd");

			document.Add(
				new XElement(ns + "LandXML",
					new XAttribute("xmlns", ns.NamespaceName),
					new XAttribute(XNamespace.Xmlns + "im", im.NamespaceName),
					new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName),
					new XAttribute(xsi + "schemaLocation", schemaLocations),
					new XAttribute("date", DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)),
					new XAttribute("time", DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
					new XAttribute("version", "1.2"),
					new XAttribute("language", "Finnish"),
					new XAttribute("readOnly", "false"),
					new XElement(ns + "Units",
						new XElement(ns + "Metric",
							new XAttribute("areaUnit", "squareMeter"),
							new XAttribute("linearUnit", "meter"),
							new XAttribute("volumeUnit", "cubicMeter"),
							new XAttribute("temperatureUnit", "celsius"),
							new XAttribute("pressureUnit", "HPA"),
							new XAttribute("diameterUnit", "meter"),
							new XAttribute("widthUnit", "meter"),
							new XAttribute("heightUnit", "meter"),
							new XAttribute("velocityUnit", "kilometersPerHour"),
							new XAttribute("angularUnit", "grads"),
							new XAttribute("directionUnit", "grads"),
							new XAttribute("elevationUnit", "meter"))),
					new XElement(ns + "CoordinateSystem",
						new XAttribute("rotationAngle", "0"),
						new XAttribute("epsgCode", EPSGCode),
						new XAttribute("name", EPSGName ?? "")),
					new XElement(ns + "Project",
						new XAttribute("name", ProjectName),
						new XAttribute("desc", ProjectDesc),
						new XElement(ns + "Feature",
							new XAttribute("code", "IM_codings"),
							new XAttribute("source", "inframodel"),
							new XElement(ns + "Property",
								new XAttribute("label", "terrainCoding"),
								new XAttribute("value", "TIEL")),
							new XElement(ns + "Property",
								new XAttribute("label", "surfaceCoding"),
								new XAttribute("value", "TIEL")),
							new XElement(ns + "Property",
								new XAttribute("label", "infraCoding"),
								new XAttribute("value", "InfraBIM")))),
					new XElement(ns + "Application",
						new XAttribute("name", "AS Soundings"),
						new XAttribute("manufacturer", "Ixsato Systems Finland Oy"),
						new XAttribute("version", "20"),
						new XAttribute("manufacturerURL", "https://www.ixsato-systems.fi/"),
						new XAttribute("timeStamp", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
						new XElement(ns + "Author",
							new XAttribute("createdBy", AuthorName),
							new XAttribute("createdByEmail", AuthorEmail),
							new XAttribute("company", AuthorCompany),
							new XAttribute("companyURL", AuthorCompanyURL))),
					new XElement(ns + "FeatureDictionary",
						new XAttribute("name", "inframodel"),
						new XAttribute("version", "4.0.3"),
						new XElement(ns + "DocFileRef",
							new XAttribute("name", "Finnish inframodel application documentation for LandXML v1.2"),
							new XAttribute("location", "https://buildingsmart.fi/infra/inframodel/")))));
		}

		private void CreateSurfaces(XDocument document, XNamespace ns)
		{
			// The same area set is read again in CreatePileGroups, so surfaces and pile groups
			// describe the same areas.
			var areas = clsStabilization.getAreasFromDrawing(true).Values;
			if (!areas.Any())
			{
				return; // No data, no surfaces needed
			}

			XElement surfaces = new XElement(ns + "Surfaces", new XAttribute("name", "Stabilization surfaces"));
			List<string> surfaceNames = new List<string>();
			using (clsTransaction tr = new clsTransaction())
			{
				foreach (var area in areas)
				{
					// Top and bottom layers go through the same duplicate check, so two areas
					// sharing a layer produce only one surface.
					CreateSurfaceUnlessExists(ns, surfaces, surfaceNames, area.getTopLayerName());
					CreateSurfaceUnlessExists(ns, surfaces, surfaceNames, area.getBottomLayerName());
				}
			}

			// The Surfaces element is added only when at least one surface was built; areas whose
			// layers all fail leave no empty Surfaces block.
			if (surfaces.HasElements)
			{
				document.Root.Add(surfaces);
			}
		}

		private void CreateSurfaceUnlessExists(XNamespace ns, XElement surfaces, List<string> surfaceNames, string layer)
		{
			// A layer name is recorded only after its surface was built, so a layer that failed
			// for one area is tried again for the next area that names it.
			if (!surfaceNames.Contains(layer))
			{
				if (!string.IsNullOrEmpty(layer))
				{
					XElement surface = CreateSurfaceElement(ns, layer);
					if (surface != null)
					{
						surfaces.Add(surface);
						surfaceNames.Add(layer);
					}
				}
			}
		}

		private XElement CreateSurfaceElement(XNamespace ns, string layer)
		{
			// A null IMSurface means GeoMapper reported a failure for this layer, and the layer is
			// left out of the export.
			IMSurface imSurface = CreateIMSurface(layer);
			if (imSurface == null)
			{
				return null;
			}

			XElement pnts = new XElement(ns + "Pnts");
			XElement faces = new XElement(ns + "Faces");
			XElement surface = new XElement(ns + "Surface",
					new XAttribute("name", layer),
					new XElement(ns + "Definition",
					new XAttribute("surfType", "TIN"),
					pnts,
					faces));

			// Coordinates are written Y before X, then Z, so a point with X 100, Y 200, Z 5 is
			// written as its Y value, its X value, then 5.
			foreach (var point in imSurface.Points)
			{
				var location = point.Key;
				pnts.Add(
					new XElement(ns + "P",
					new XAttribute("id", point.Value),
					string.Format("{0} {1} {2}", location.Y.ToRString(), location.X.ToRString(), location.Z.ToRString())));
			}

			// Each face holds three point ids from the Points map, so every F element refers to P
			// ids written above.
			foreach (var face in imSurface.Faces)
			{
				faces.Add(
					new XElement(ns + "F", string.Format("{0} {1} {2}", face[0], face[1], face[2])));
			}

			return surface;
		}

		private IMSurface CreateIMSurface(string layer)
		{
			IMSurface surface = new IMSurface();

			using (clsTransaction tr = new clsTransaction())
			{
				// Debug output is switched on only around the geo_getsurface call and switched off
				// again right after it.
				clsEvalLisp.geo_setdebugoutput(1, 0);
				var surfaceName = clsEvalLisp.geo_getsurface(tr, 27403 /*IM_SURFACE*/, layer);
				clsEvalLisp.geo_setdebugoutput(0, 0);
				// A non-empty result from geo_getsurface makes the method return null, which drops
				// the layer from the export.
				if (surfaceName != "")
				{
					return null; // Failed to create surface from GeoMapper
				}

				// The first source tried is Face entities on the layer named by the constant plus
				// the "_triangles" suffix.
				FillSurfaceFromFaces(surface, 27403 /*IM_SURFACE*/ + "_triangles", tr);
			}

			// If not already filled, try other object types
			if (surface.Points.Count == 0)
			{
				using (clsTransaction tr = new clsTransaction())
				{
					FillSurfaceFromFaces(surface, layer, tr);
				}
			}
			if (surface.Points.Count == 0)
			{
				using (clsTransaction tr = new clsTransaction())
				{
					FillSurfaceFromPolyFaceMesh(surface, layer, tr);
				}
			}

			// A surface that stays empty after all three sources is still returned, so its Surface
			// element is written with no points or faces.
			return surface;
		}

		private void FillSurfaceFromPolyFaceMesh(IMSurface surface, string layer, clsTransaction tr)
		{
			int nextPointId = 1;
			// Point ids run on across every mesh on the layer, so several meshes merge into one
			// TIN.
			foreach (PolyFaceMesh meshEntity in tr.modelSpaceEntities(typeof(PolyFaceMesh)))
			{
				if (meshEntity.Layer != layer)
				{
					continue;
				}

				// The vertex list is rebuilt for each mesh because face records index vertices of
				// their own mesh only.
				List<Point3d> vertices = new List<Point3d>();
				foreach (db.ObjectId vertexId in meshEntity)
				{
					db.DBObject dbo = tr.GetObject(vertexId, db.OpenMode.ForRead);
					// Face records can reference only vertices already added to the list, so this
					// relies on vertex records being enumerated before the face records that use
					// them.
					if (dbo is PolyFaceMeshVertex)
					{
						PolyFaceMeshVertex vertex = (PolyFaceMeshVertex)dbo;
						vertices.Add(vertex.Position);
					}
					else if (dbo is FaceRecord)
					{
						var face = dbo as FaceRecord;
						int[] pointIds = new int[3];
						for (short index = 0; index < 3; index++)
						{
							// Face record vertex indices start from 1
							short faceVertexIndex = face.GetVertexAt(index);
							// A negative face index marks an invisible edge in a polyface mesh;
							// Math.Abs keeps the vertex, and the 1-based index is shifted to the
							// 0-based list.
							Point3d position = vertices[Math.Abs(faceVertexIndex) - 1];
							// A position already in the map reuses its id, so shared corners
							// become shared points. For triangles ABC then BCD, the ids are 1 2 3
							// and then 2 3 4.
							if (surface.Points.ContainsKey(position))
							{
								pointIds[index] = surface.Points[position];
							}
							else
							{
								pointIds[index] = nextPointId;
								surface.Points.Add(position, nextPointId++);
							}
						}

						surface.Faces.Add(pointIds);
					}
				}
			}
		}

		private void FillSurfaceFromFaces(IMSurface surface, string layer, clsTransaction tr)
		{
			int nextPointId = 1;
			// Faces are matched by exact layer name, and the same reuse of ids by position as in
			// the mesh fill applies here.
			foreach (Face face in tr.modelSpaceEntities(typeof(Face)))
			{
				if (face.Layer != layer)
				{
					continue;
				}

				int[] pointIds = new int[3];
				for (short index = 0; index < 3; index++)
				{
					// Only corners 0 to 2 are read, so each Face contributes one triangle.
					Point3d position = face.GetVertexAt(index);
					if (surface.Points.ContainsKey(position))
					{
						pointIds[index] = surface.Points[position];
					}
					else
					{
						pointIds[index] = nextPointId;
						surface.Points.Add(position, nextPointId++);
					}
				}

				surface.Faces.Add(pointIds);
			}
		}

		private void CreatePileGroups(XDocument document, XNamespace im)
		{
			XElement pileGroups = new XElement(im + "PileGroups");
			// The PileGroups element is added even when the drawing has no areas, so the output
			// always contains it.
			document.Root.Add(pileGroups);

			using (clsTransaction tr = new clsTransaction())
			{
				// Group numbers follow the enumeration order of the areas, giving ids PG_1, PG_2
				// and so on.
				int groupNumber = 1;
				foreach (var stab in clsStabilization.getAreasFromDrawing(true).Values)
				{
					pileGroups.Add(
						CreatePileGroupElement(im, groupNumber++, stab));
				}
			}
		}

		private XElement CreatePileGroupElement(XNamespace ns, int groupNumber, clsStabilization stab)
		{
			string handleArea = stab.getAreaHandle();
			string groupId = "PG_" + groupNumber;
			XElement topBoundary = new XElement(ns + "TopBoundary");
			XElement bottomBoundary = new XElement(ns + "BottomBoundary");
			XElement circPile = new XElement(ns + "CircPile");
			XElement pileGroup = new XElement(ns + "PileGroup",
				new XAttribute("oID", groupId),
				topBoundary,
				bottomBoundary,
				circPile);

			// A boundary with no layer name gets no surfaceRef attribute, but it still receives
			// the polyline coordinates below.
			if (!string.IsNullOrEmpty(stab.getTopLayerName()))
			{
				topBoundary.Add(new XAttribute("surfaceRef", stab.getTopLayerName()));
			}
			if (!string.IsNullOrEmpty(stab.getBottomLayerName()))
			{
				bottomBoundary.Add(new XAttribute("surfaceRef", stab.getBottomLayerName()));
			}
			if (!string.IsNullOrEmpty(stab.AreaCode))
				pileGroup.Add(new XAttribute("name", stab.AreaCode));
			if (stab.ShearStrength.HasValue)
			{
				pileGroup.Add(new XAttribute("targetShearResistance", stab.ShearStrength.Value.ToRString()));
			}

			using (clsTransaction tr = new clsTransaction())
			{
				// The area polyline is looked up by handle; a missing or non-polyline object
				// throws here and aborts the whole export.
				Polyline areaPolyline = (Polyline)tr.GetObject(typeof(Polyline), tr.GetObjectId(handleArea));

				string boundaryTop = "";
				string boundaryBottom = "";
				// Both boundaries receive the same vertex list, written as Y X pairs separated by
				// spaces. The trailing space is trimmed afterwards.
				for (int i = 0; i < areaPolyline.NumberOfVertices; i++)
				{
					Point3d point = areaPolyline.GetPoint3dAt(i);
					boundaryTop += string.Format("{0} {1} ", point.Y.ToRString(), point.X.ToRString());
					boundaryBottom += string.Format("{0} {1} ", point.Y.ToRString(), point.X.ToRString());
				}

				topBoundary.SetValue(boundaryTop.Trim());
				bottomBoundary.SetValue(boundaryBottom.Trim());

				List<string> manuallyAddedPileIds = new List<string>();
				int pileCounter = 1;
				// Every circle in model space is scanned, and only those whose HANDLE_OWNER xdata
				// equals this area's handle belong to the group.
				foreach (Circle circle in tr.modelSpaceObjects(typeof(Circle), db.OpenMode.ForRead, true))
				{
					clsXdataList xdata = clsXdata.XDataGet(tr, circle);
					if (xdata.valueString("HANDLE_OWNER") != handleArea)
					{
						continue;
					}

					// The diameter comes from the first matching circle, even one with a column
					// error, and later circles do not change it.
					if (circPile.Attribute("diameter") == null)
					{
						circPile.Add(new XAttribute("diameter", circle.Diameter.ToRString()));
					}

					string columnError = xdata.valueString("COLUMN_ERROR");
					double topZ = xdata.valueDouble("COLUMN_TOP_Z");
					double bottomZ = xdata.valueDouble("COLUMN_BOTTOM_Z");
					bool manuallyAdded = xdata.valueString("MANUALLY_ADDED") == "true";

					if (string.IsNullOrEmpty(columnError))
					{
						// The pile counter advances only for circles without an error, so ids stay
						// consecutive. With three circles where the second has an error, the ids
						// are PG_1_1 and PG_1_2.
						string pileId = groupId + "_" + pileCounter++;
						pileGroup.Add(
							new XElement(ns + "Pile",
							new XAttribute("oID", pileId),
							new XAttribute("status", "planned"),
							new XAttribute("topPoint", string.Format("{0} {1} {2}", circle.Center.Y.ToRString(), circle.Center.X.ToRString(), topZ.ToRString())),
							new XAttribute("bottomPoint", string.Format("{0} {1} {2}", circle.Center.Y.ToRString(), circle.Center.X.ToRString(), bottomZ.ToRString()))));

						if (manuallyAdded)
						{
							// Only the ids of written piles are collected, so the ManuallyAdded
							// list never names a skipped circle.
							manuallyAddedPileIds.Add(pileId);
						}
					}
				}

				pileGroup.Add(
					CreateFeatureElement(ns, stab, manuallyAddedPileIds, tr));
			}

			return pileGroup;
		}

		private XElement CreateFeatureElement(XNamespace ns, clsStabilization stab, List<string> manuallyAddedColumns, clsTransaction tr)
		{
			XElement feature = new XElement(ns + "Feature",
				new XAttribute("name", "Soundings/Stabilization"),
				new XElement(ns + "Property",
					new XAttribute("label", "Visible"),
					new XAttribute("value", stab.Visibility)),
				new XElement(ns + "Property",
					new XAttribute("label", "Show3D"),
					new XAttribute("value", stab.Show3D)),
				new XElement(ns + "Property",
					new XAttribute("label", "Pattern"),
					new XAttribute("value", SerializePattern(stab.Pattern))),
				new XElement(ns + "Property",
					new XAttribute("label", "ManuallyAdded"),
					new XAttribute("value", string.Join(" ", manuallyAddedColumns))));

			// Any failure while reading the direction line, such as a missing line, just leaves
			// the Direction property out.
			try
			{
				Line directionLine = stab.getDirectionLine();
				string directionString = string.Format("{0} {1} {2} {3}",
					directionLine.StartPoint.Y.ToRString(), directionLine.StartPoint.X.ToRString(),
					directionLine.EndPoint.Y.ToRString(), directionLine.EndPoint.X.ToRString());
				AddStringPropertyToFeature(ns, feature, "Direction", directionString);
			}
			catch { }

			// A missing or unreadable area text object likewise drops only the AreaCodeLocation
			// property.
			try
			{
				MText areaMtext = tr.GetObject(typeof(MText), tr.GetObjectId(stab.getAreaMtextHandle())) as MText;
				string areaMtextLocation = string.Format("{0} {1}", areaMtext.Location.Y.ToRString(), areaMtext.Location.X.ToRString());
				AddStringPropertyToFeature(ns, feature, "AreaCodeLocation", areaMtextLocation);
			}
			catch { }

			// Each of these values is written only when it has a value, so unset settings produce
			// no Property element.
			AddNullableDoubleToFeature(ns, feature, "AdjustHeightTop", stab.AdjustHeightTop);
			AddNullableDoubleToFeature(ns, feature, "AdjustHeightBottom", stab.AdjustHeightBtm);
			AddNullableDoubleToFeature(ns, feature, "A", stab.A);
			AddNullableDoubleToFeature(ns, feature, "B", stab.B);
			AddNullableDoubleToFeature(ns, feature, "C", stab.C);
			AddNullableDoubleToFeature(ns, feature, "D", stab.D);

			return feature;
		}

		private void AddStringPropertyToFeature(XNamespace ns, XElement ft, string label, string value)
		{
			// Null or empty strings are skipped entirely, unlike AddPropertyToFeature, which
			// writes an empty value.
			if (!string.IsNullOrEmpty(value))
			{
				AddPropertyToFeature(ns, ft, label, value);
			}
		}

		private void AddNullableDoubleToFeature(XNamespace ns, XElement ft, string label, double? value)
		{
			if (value.HasValue)
			{
				AddPropertyToFeature(ns, ft, label, value.Value.ToRString());
			}
		}

		private void AddPropertyToFeature(XNamespace ns, XElement ft, string label, string value)
		{
			ft.Add(
				new XElement(ns + "Property",
					new XAttribute("label", label),
					new XAttribute("value", value ?? "")));
		}

		private bool SaveInfraModelFile(XDocument document)
		{
			SaveFileDialog fd = new SaveFileDialog();
			// The drawing's folder and a suggested name are preset only when the drawing exists on
			// disk or a project name was entered. A project name "Road7" suggests "Road7.xml";
			// without one, the drawing's file name is used with an .xml extension.
			if (File.Exists(curDoc.Name) || ProjectName != "")
			{
				fd.InitialDirectory = Path.GetDirectoryName(curDoc.Name);
				fd.FileName = ((ProjectName == "") ? Path.GetFileNameWithoutExtension(curDoc.Name) : ProjectName) + ".xml";
			}
			fd.Filter = "XML File (*.xml)|*.xml";

			if (fd.ShowDialog() == DialogResult.OK)
			{
				FileStream fs = null;

				try
				{
					// FileMode.Create overwrites an existing file; the dialog's own overwrite
					// prompt is left to the user.
					fs = new FileStream(fd.FileName, FileMode.Create);
					document.Save(fs);
					return true;
				}
				catch (Exception e)
				{
					MessageBox.Show("Could not open file for writing: " + fd.FileName + "\r\n" + e.Message);
					// A write error is reported here and returns false, so the caller keeps the
					// form open instead of showing a second message.
					return false;
				}
				finally
				{
					// The stream is disposed on success and on failure, so the file is not left
					// open.
					if (fs != null)
					{
						fs.Dispose();
					}
				}
			}

			return false;
		}

		private string SerializePattern(clsConst.eStablizationPattern pattern)
		{
			switch (pattern)
			{
				case clsConst.eStablizationPattern.kSquare:
					return "square";
				case clsConst.eStablizationPattern.kRectangle:
					return "rectangle";
				case clsConst.eStablizationPattern.kTriangle:
					return "triangle";
				case clsConst.eStablizationPattern.kTriangleIsoSceles:
					return "triangleisosceles";
				case clsConst.eStablizationPattern.kLamella:
					return "lamella";
				case clsConst.eStablizationPattern.kStencil:
					return "stencil";
				// Any pattern not listed gives an empty string, which is still written as the
				// Pattern property value.
				default:
					return "";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose, not during
			// finalization.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
