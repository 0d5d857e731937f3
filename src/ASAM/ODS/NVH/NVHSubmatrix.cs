/*
 * Extends the base submatrix with four links that pair a y-axis submatrix with its x-axis and
 * z-axis submatrices. Setting XAXisForYAxis or ZAxisForYAxis also sets the reverse link on the
 * target when the target is an NVHSubmatrix, so one assignment keeps both sides in step. SaveToXML
 * writes only the links that are set, as the Id of the linked submatrix. LoadFromXML fills only
 * the *_id fields and leaves the object references unset.
 */
using ASAM.ODS.BaseModel;
using Common;
using System.Xml;

namespace ASAM.ODS.NVH
{
    public class NVHSubmatrix : AoSubmatrix
    {
        protected AoSubmatrix x_axis_for_y_axis;
        /// <summary>
        /// Each *_id field holds the id that LoadFromXML reads for the matching reference field.
        /// Loading never assigns the reference field itself.
        /// </summary>
        internal ulong x_axis_for_y_axis_id;
        protected AoSubmatrix z_axis_for_y_axis;
        internal ulong z_axis_for_y_axis_id;
        protected AoSubmatrix y_axis_for_x_axis;
        internal ulong y_axis_for_x_axis_id;
        protected AoSubmatrix y_axis_for_z_axis;
        internal ulong y_axis_for_z_axis_id;

        public AoSubmatrix XAXisForYAxis
        {
            set
            {
                x_axis_for_y_axis = value;
                // This sets the back-link, so the target's y_axis_for_x_axis points at this
                // object. A null value or a plain AoSubmatrix skips it. When the value is
                // replaced, the previous target keeps its back-link.
                if (value is NVHSubmatrix)
                    (value as NVHSubmatrix).y_axis_for_x_axis = this;
            }
            get { return x_axis_for_y_axis; }
        }

        public AoSubmatrix ZAxisForYAxis
        {
            set
            {
                z_axis_for_y_axis = value;
                if (value is NVHSubmatrix)
                    (value as NVHSubmatrix).y_axis_for_z_axis = this;
            }
            get { return z_axis_for_y_axis; }
        }

        /// <summary>
        /// Plain setter with no back-link, unlike XAXisForYAxis. Setting only this side leaves the
        /// other submatrix's forward link unchanged.
        /// </summary>
        public AoSubmatrix YAxisForXAxis
        {
            set { y_axis_for_x_axis = value; }
            get { return y_axis_for_x_axis; }
        }
        public AoSubmatrix YAxisForZAxis
        {
            set { y_axis_for_z_axis = value; }
            get { return y_axis_for_z_axis; }
        }

        public override void SaveToXML(XmlNode node)

        {
            base.SaveToXML(node);

            // Links that are not set are left out of the output. Links that are set are written
            // under the snake_case element names.
            if (XAXisForYAxis != null)
            {
                Utils.AddChild(node, CommonConstant.x_axis_for_y_axis, XAXisForYAxis.Id, false);
            }
            if (ZAxisForYAxis != null)
            {
                Utils.AddChild(node, CommonConstant.z_axis_for_y_axis, ZAxisForYAxis.Id, false);
            }
            if (YAxisForXAxis != null)
            {
                Utils.AddChild(node, CommonConstant.y_axis_for_x_axis, YAxisForXAxis.Id, false);
            }
            if (YAxisForZAxis != null)
            {
                Utils.AddChild(node, CommonConstant.y_axis_for_z_axis, YAxisForZAxis.Id, false);
            }
        }

        public override void LoadFromXML(XmlNode node)

        {
            base.LoadFromXML(node);
            // Each id is read under two element names: first the PascalCase names, then the
            // snake_case names that SaveToXML writes. This lets files using either naming load,
            // and the snake_case reads run last.
            Utils.ReadChild<ulong>(node, CommonConstant.XAxisForYAxis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref x_axis_for_y_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.ZAxisForYAxis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref z_axis_for_y_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.YAxisForXAxis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref y_axis_for_x_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.YAxisForZAxis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref y_axis_for_z_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.x_axis_for_y_axis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref x_axis_for_y_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.z_axis_for_y_axis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref z_axis_for_y_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.y_axis_for_x_axis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref y_axis_for_x_axis_id);
            Utils.ReadChild<ulong>(node, CommonConstant.y_axis_for_z_axis, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref y_axis_for_z_axis_id);
        }
    }
}
