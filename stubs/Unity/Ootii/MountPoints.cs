// Stand-in for the ootii mount points Unity store package (com.ootii.Entities): MountPoints, the list of points an
// object can be attached by, and ConnectPoints, which parents the object owning the child point to the parent point's
// anchor so the two points meet. A blank model has no points until code adds them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Entities
{
    /// <summary>A point of a model that other models attach to (e.g. a hand), at its Anchor transform.</summary>
    [Serializable]
    public class MountPoint
    {
        /// <summary>The transform marking the point (a bone or child of the model).</summary>
        public Transform Anchor;
    }

    /// <summary>The mount points of a model.</summary>
    public class MountPoints : MonoBehaviour
    {
        /// <summary>The points of this model.</summary>
        public List<MountPoint> Points = new List<MountPoint>();

        /// <summary>
        /// Attaches this model, by its point child (one of Points), to the point parent of another model: this
        /// model's transform becomes a child of the parent's anchor, placed so the child point sits on it.
        /// False when a point is missing, the parent has no anchor or the child is not one of this model's points.
        /// </summary>
        public bool ConnectPoints(MountPoint parent, MountPoint child)
        {
            if (parent == null || child == null || parent.Anchor == null || !Points.Contains(child))
            {
                return false;
            }
            Transform root = transform;
            root.SetParent(parent.Anchor, false);
            root.localRotation = Quaternion.identity;
            // The child point's offset inside this model (when its anchor is a direct child) is undone so the points meet.
            root.localPosition = (child.Anchor != null && child.Anchor.parent == root) ? -child.Anchor.localPosition : Vector3.zero;
            return true;
        }
    }
}
