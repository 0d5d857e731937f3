/*
 * Represents a user group with a superuser flag and its member users, the counterpart of the user
 * entity. Adding a user here also registers the group on that user, so both sides stay linked.
 * Loading reads member ids into UserIds, while saving writes the ids of the linked user objects as
 * a space-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoUserGroup : AsamBaseEntity
    {
        public const long BID = 35;
        protected short superuserFlag = 0;
        protected List<AoUser> users = null;
        /// <summary>
        /// Set only by LoadFromXML when the stored id list is non-empty; otherwise null.
        /// </summary>
        protected List<UInt64> userIds = null;
        
        #region constructors
        public AoUserGroup()
            : base()
        {

        }
        #endregion

        #region properties
        public List<AoUser> Users
        {
            get { return users; }
            set { users = value; }
        }

        public short SuperuserFlag
        {
            get { return superuserFlag; }
            set { superuserFlag = value; }
        }

        public ICollection<UInt64> UserIds
        {
            get
            {
                return this.userIds;
            }
        }
        #endregion

        /// <summary>
        /// The back-link on the user is added only when the user was newly added here, so a null or
        /// already present user changes neither side.
        /// </summary>
        public void AddUsers(AoUser user)
        {
            if (AddChildInstance<AoUser>(ref users, user))
            {
                user.AddUserGroups(this);
            }
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild<short>(node, CommonConstant.SuperuserFlag, NamespacePrefix, NsMgr, ref superuserFlag);
            string idlist = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.Users, NamespacePrefix, NsMgr, ref idlist);
            if (!string.IsNullOrEmpty(idlist))
            {
                userIds = ParseIDListString(idlist);
            }
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.SuperuserFlag, superuserFlag, false);
            // Writes empty text when no user was ever linked, because BuildIDListString returns
            // empty for a null list.
            Utils.AddChild(node, CommonConstant.Users, BuildIDListString(users), false);
        }
    }
}
