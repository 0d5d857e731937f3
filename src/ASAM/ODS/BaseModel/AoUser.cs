/*
 * Represents a user entity with a password and its group memberships, and saves and loads them
 * through the shared base-entity XML routines. Groups are held as object references when they are
 * linked in code. Loading reads only a space-separated list of group ids into GroupIds, so the
 * references must be resolved elsewhere afterwards. Saving writes the ids of the linked group
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoUser : AsamBaseEntity
    {
        public const long BID = 34;

        protected string password = null;
        
        /// <summary>
        /// Linked group objects; null until the first group is added or the list is assigned.
        /// </summary>
        protected List<AoUserGroup> groups = null;

        /// <summary>
        /// Filled only by LoadFromXML when the stored id list is non-empty; otherwise it stays
        /// null, so GroupIds can return null.
        /// </summary>
        protected List<UInt64> groupIds;
        
        #region constructors
        public AoUser()
            : base()
        {
        }
        #endregion

        #region properties
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
            }
        }

        public ICollection<UInt64> GroupIds
        {
            get
            {
                return this.groupIds;
            }
        }

        public List<AoUserGroup> Groups
        {
            get
            {
                return this.groups;
            }
            set
            {
                this.groups = value;
            }
        }
        #endregion

        /// <summary>
        /// Uses the base helper, which ignores null and duplicate groups and creates the list on
        /// the first add; it does not add this user to the group's user list.
        /// </summary>
        public void AddUserGroups(AoUserGroup usergroup)
        {
            AddChildInstance<AoUserGroup>(ref groups, usergroup);
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild<string>(node, CommonConstant.Password, NamespacePrefix, NsMgr, ref password);
            string idlist = String.Empty;
            Utils.ReadChild<string>(node, CommonConstant.Groups, NamespacePrefix, NsMgr, ref idlist);
            if (!string.IsNullOrEmpty(idlist))
            {
                groupIds = ParseIDListString(idlist);
            }
            
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            // A null or empty password is replaced in the field itself by the literal text
            // "(null)", so after a save Password no longer returns null or empty.
            if (String.IsNullOrEmpty(password))
            {
                password = "(null)";
            }
            Utils.AddChild(node, CommonConstant.Password, password, false);
            Utils.AddChild(node, CommonConstant.Groups, BuildIDListString(groups), false);
        }
    }
}
