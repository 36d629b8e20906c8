/*
 * Turns AutoCAD entities into web document links for a plan. TryCreate accepts an entity only if
 * its layer name starts with "K01599", it has a hyperlink, Transformer.GetAttachTarget finds it a
 * target, and its first hyperlink is an absolute http or https address; otherwise it returns null.
 */
using System;
using AreaPlanningDatabase;
using static AreaPlanningDatabase.PlanDatabase;
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningKuntaGml
{
    public class DocumentLink
    {
        public string Id { get; }
        public string Url { get; }
        public string Description { get; }
        public ObjectId AttachTargetObjId { get; }
        public AreaType AttachedAreaType { get; }

        public DocumentLink(string url, string description, string blockHandle, string planId,
            ObjectId attachTargetObjId, AreaType attachedAreaType)
        {
            // For planId "P1" and handle "2A" this gives "P1-D-2A".
            Id = planId + "-D-" + blockHandle;
            Url = url;
            Description = description;
            AttachTargetObjId = attachTargetObjId;
            AttachedAreaType = attachedAreaType;

        }

        public static DocumentLink TryCreate(Entity ent, string planId)
        {

            if (ent.Layer.StartsWith("K01599") && ent.Hyperlinks.Count > 0)
            {
                var target = Transformer.GetAttachTarget(ent);
                // An entity with no attach target yields no link.
                if (target == null) return null;

                var id = target.Item1;
                var type = target.Item2;

                // Only the first hyperlink is used; any others are ignored.
                var link = ent.Hyperlinks[0];
                // Relative names such as "docs/a.pdf" fail here and return null.
                if (Uri.TryCreate(link.Name, UriKind.Absolute, out var uri))
                {
                    if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {                        
                        // The link name is stored as written, not in the normalized form of the
                        // parsed Uri.
                        return new DocumentLink(link.Name, link.Description, ent.Handle.ToString(), planId, id, type);
                    }
                }


            }

            return null;


        }
    }
}
