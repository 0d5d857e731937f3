/*
 * Models a tree of AoAny entities: each node keeps a list of children, which starts as null, and a
 * link back to its parent, and AddAny is what keeps the two in step.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel 
{
    using CommonConstant = Common.CommonConstant;
    using Utils          = Common.Utils;

    [Serializable()]
    public class AoAny : ASAM.ODS.BaseModel.AsamBaseEntity
    {
        public const long BID = 00000;

        private System.Collections.Generic.List<AoAny> children = null;
        private AoAny parent = null;

        public System.Collections.Generic.List<AoAny> Children
        {
            get
            {
                return this.children;
            }
            set
            {
                this.children = value;
            }
        }
        public AoAny Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Hands the insertion to the inherited AddChildInstance, which gets the children field by
        /// reference. The child's Parent is set only when that call returns true, so a rejected
        /// child keeps its old parent.
        /// </summary>
        public void AddAny(AoAny  any)
        {
            if (this.AddChildInstance<AoAny>(ref this.children, any))
            {
                any.Parent = this;
            }
        }
    }
}
