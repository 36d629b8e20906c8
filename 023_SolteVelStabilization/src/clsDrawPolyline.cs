using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// Tool for drawing N sided polylines trough Jig.
    /// </summary>
    public class clsDrawPolyline
    {
        

   

        /// <summary>
        /// Runs the jig until the user ends it. Enter closes and adds the polyline, and the
        /// polyline is returned. Cancel or Esc adds nothing and returns null.
        /// </summary>
        public Polyline MyPolyJig()
        {
            Polyline disposeMe = null;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;
            // Use the UCS for the jig
            PlineJig pj = new PlineJig(ed.CurrentUserCoordinateSystem);

            bool bKeepOn = true;
            bool bEscPressed = false;
            // Start a loop to drag the entity around
            do
            {
                // Set up our drag operation
                PromptResult pr = ed.Drag(pj);

                // If the drag worked, test the corner and
                // add the vertex directly to the entity
                bKeepOn = (pr.Status == PromptStatus.OK);
                if (bKeepOn)
                {
                    // Every accepted point is fixed in place, and a new trailing vertex then
                    // follows the cursor.
                    pj.AddLatestVertex();
                }

                // If the user pressed Enter, we'll drop out,
                // removing the vertex that follows the cursor
                bEscPressed = (pr.Status == PromptStatus.None);
                // PromptStatus.None comes from Enter, which NullResponseAccepted allows;
                // bEscPressed is set for that case.
                if (bEscPressed)
                {
                    // The polyline always has one more vertex than there are picked points. With 3
                    // picks it has 4, and removing index 3 leaves a triangle.
                    pj.RemoveLastVertex();
                }
            }
            while (bKeepOn && !bEscPressed);

            // If Enter was hit, we close the polyline
            // and add it to the drawing
            if (bEscPressed)
            {
                Database db = doc.Database;
                // Start a transaction
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt =
                      (BlockTable)tr.GetObject(db.BlockTableId,
                                               OpenMode.ForRead);
                    BlockTableRecord btr =
                      (BlockTableRecord)tr.GetObject(
                        bt[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite
                      );

                    // Get the entity out of the jig and close it
                    disposeMe = pj.GetEntity() as Polyline;

                  
                    // Add the new object to the block table record and the transaction
                    if (disposeMe != null)
                    {
                        // The outline is always closed, so the last vertex joins back to the
                        // first.
                        disposeMe.Closed = true;
                        // The entity appended and registered is the jig's entity, the same object
                        // as disposeMe.
                        btr.AppendEntity(pj.GetEntity());
                        tr.AddNewlyCreatedDBObject(pj.GetEntity(), true);

            


                    }

                    tr.Commit();
                }

            }
            return disposeMe;
        }

        private class PlineJig : EntityJig
        {

            private Point3dCollection m_pts;
            private Point3d m_tempPoint;
            private Plane m_plane;

            /// <summary>
            /// The plane goes through the WCS origin, with its normal taken from the UCS Z axis, so
            /// picked points are projected onto the UCS plane orientation.
            /// </summary>
            public PlineJig(Matrix3d ucs)
              : base(new Autodesk.AutoCAD.DatabaseServices.Polyline())
            {
                // Set up our dummy entity
                m_pts = new Point3dCollection();

                // Calculate our temporary plane
                // NB: this may need to be adjusted to
                // accommodate Elevation/Thickness
                Point3d origin =
                  new Point3d(0, 0, 0);
                Vector3d normal =
                  new Vector3d(0, 0, 1);
                normal = normal.TransformBy(ucs);
                m_plane = new Plane(origin, normal);

                // Cast our entity as a polyline and set its properties
                Autodesk.AutoCAD.DatabaseServices.Polyline poly =
                  Entity as Autodesk.AutoCAD.DatabaseServices.Polyline;

                // The single starting vertex is the one that follows the cursor until the first
                // pick.
                poly.SetDatabaseDefaults();
                poly.Normal = normal;

                // Add an initial vertex
                poly.AddVertexAt(
                  0,
                  new Point2d(0, 0),
                  0, 0, 0
                );
            }

            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                // We acquire a point  ...
                JigPromptPointOptions opts =
                       new JigPromptPointOptions();
                // NullResponseAccepted lets Enter finish the outline; NoNegativeResponseAccepted
                // rejects negative input.
                opts.UserInputControls =
                       (UserInputControls.Accept3dCoordinates
                       | UserInputControls.NullResponseAccepted
                       | UserInputControls.NoNegativeResponseAccepted);

                // If we don't have any points ...
                if (m_pts.Count == 0)
                {
                    // ... acquire the first one without using the base point.
                    opts.Message = "\nStart point of polyline: ";
                }
                else if (m_pts.Count > 0)
                {
                    // Subsequently, we'll use the base point & the monger-dragger
                    opts.BasePoint = m_pts[m_pts.Count - 1];
                    opts.UseBasePoint = true;
                    opts.Message = "\nPolyline vertex: ";
                }
                else
                {
                    // Should never get here
                    return SamplerStatus.Cancel;
                }

                // Get the point
                PromptPointResult pr = prompts.AcquirePoint(opts);
                // If the point is unchanged, NoChange is returned and the jig skips the redraw.
                if (m_tempPoint == pr.Value)
                {
                    return SamplerStatus.NoChange;
                }
                else if (pr.Status == PromptStatus.OK)
                {
                    m_tempPoint = pr.Value;
                    return SamplerStatus.OK;
                }
                return SamplerStatus.Cancel;
            }

            protected override bool Update()
            {
                Polyline pline = Entity as Polyline;               
                // Update our dummy entity with the temporary point
                pline.SetPointAt(pline.NumberOfVertices - 1,
                                            m_tempPoint.Convert2d(m_plane));
                return true;
            }

            public Autodesk.AutoCAD.DatabaseServices.Entity GetEntity()
            {
                return Entity;
            }

            public void AddLatestVertex()
            {
                // Add our latest point to the overall collection
                m_pts.Add(m_tempPoint);
                Polyline pline = Entity as Polyline;

                // Add a new vertex to our dummy entity
                pline.AddVertexAt(pline.NumberOfVertices,
                                            new Point2d(0, 0),
                                            0, 0, 0);
            }

            public void RemoveLastVertex()
            {
                Polyline pline = Entity as Polyline;

                // m_pts.Count is the index of the trailing cursor vertex, because vertex count
                // equals point count plus one.
                pline.RemoveVertexAt(m_pts.Count);
            }
        }
    }
}
