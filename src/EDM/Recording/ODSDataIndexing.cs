/*
 * Adds ODS-specific columns to the common signal indexing table and fills them for each ODS
 * signal. FillPropertyGroups declares ten columns after the base ones. AddODSAttributes adds ten
 * values in that same column order, the last being a combined response/reference direction label.
 * Non-ODS signals get only the base properties.
 */
using System;
using EDM.RecordingInterface;
using ASAM.ODS.BaseModel;
using ASAM.ODS.ATFXML;
using ASAM.ODS.NVH;
using Common;

namespace EDM.Recording
{
    public class ODSDataIndexing : CommonDataIndexing
    {
        public ODSDataIndexing()
            : base(RecordingType.ODS_ATF_XML)
        {
        }

        protected override void FillPropertyGroups()
        {
            // Base columns come first, and the values added in AddODSAttributes must follow the
            // order of the columns declared here. A column added or moved here needs the matching
            // change there.
            base.FillPropertyGroups();
            AddIndexingColumn("NVH type", typeof(Common._NVHType), false);
            AddIndexingColumn("Unit of X", typeof(string), false);
            AddIndexingColumn("Unit of Y", typeof(string), false);

            AddIndexingColumn("Response entity", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_ResponseEntity;
            AddIndexingColumn("Response ID",
               typeof(int), true).Tag = SignalPropertyMembers.ModalAnalysis_ResponseID;
            AddIndexingColumn("Response direction",typeof (Common.ResponseReferenceDirection), true).Tag=SignalPropertyMembers.ModalAnalysis_ResponseDirection;

            AddIndexingColumn("Reference entity", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_ReferenceEntity;
            AddIndexingColumn("Reference ID",
               typeof(int), true).Tag = SignalPropertyMembers.ModalAnalysis_ReferenceID;
            AddIndexingColumn("Reference direction",typeof (Common.ResponseReferenceDirection), true).Tag=SignalPropertyMembers.ModalAnalysis_ReferenceDirection;

            AddIndexingColumn("DOFs", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_DOF;
        }

        protected override void AddSignalProperties(ISignal signal)
        {
            base.AddSignalProperties(signal);
            // Signals that are not ODSSignal get only the base properties; the ODS columns get no
            // value from them.
            var sigCommon = signal as ODSSignal;
            if (sigCommon != null)
            {
                AddODSAttributes(sigCommon);
            }

        }

        private void AddODSAttributes(ODSSignal odsSig)
        {
            // Each NextPropertyEntry call moves to the next column group, so one value is added
            // per column declared in FillPropertyGroups.
            var p = odsSig.Properties;
            propertyGroups[NextPropertyEntry()].Add(p.NvhType);
            propertyGroups[NextPropertyEntry()].Add(p.UnitX);
            propertyGroups[NextPropertyEntry()].Add(p.UnitY);

            propertyGroups[NextPropertyEntry()].Add(p.maResponseEntity);
            propertyGroups[NextPropertyEntry()].Add(p.maResponseID);
            propertyGroups[NextPropertyEntry()].Add(p.maResponseDirection);

            propertyGroups[NextPropertyEntry()].Add(p.maReferenceEntity);
            propertyGroups[NextPropertyEntry()].Add(p.maReferenceID);
            propertyGroups[NextPropertyEntry()].Add(p.maReferenceDirection);
            // The direction label is built by looking up the enum's text, treating text longer
            // than 2 characters as empty, and inserting the ID before the first of X, Y, Z, P, T
            // or R (or at the start if none). For example, text "+X" with ID 12 becomes "+12X",
            // and an empty text with ID 7 becomes "7".
            Common.ResponseReferenceDirectionList responseDirectionList = new Common.ResponseReferenceDirectionList();            
            string responseDirectionString = ((Common.EnumString<Common.ResponseReferenceDirection>)responseDirectionList).Find(p.maResponseDirection);
            if (responseDirectionString.Length > 2) responseDirectionString = string.Empty;
            int index = responseDirectionString.IndexOfAny(new[] { 'X', 'Y', 'Z', 'P', 'T', 'R' });
            if (index == -1) index = 0;
            responseDirectionString = responseDirectionString.Insert(index, p.maResponseID.ToString());

            // The reference direction is looked up through the same list as the response
            // direction.
            string referenceDirectionString = ((Common.EnumString<Common.ResponseReferenceDirection>)responseDirectionList).Find(p.maReferenceDirection);
            if (referenceDirectionString.Length > 2) referenceDirectionString = string.Empty;
            index = referenceDirectionString.IndexOfAny(new[] { 'X', 'Y', 'Z', 'P', 'T', 'R' });
            if (index == -1) index = 0;
            referenceDirectionString = referenceDirectionString.Insert(index, p.maReferenceID.ToString());
            // Gives text such as "+12X:-4Z", response first.
            string maResponseAndReferenceDirections = string.Format("{0}:{1}", responseDirectionString, referenceDirectionString);
            
            // This is the value for the "DOFs" column, the last one declared.
            propertyGroups[NextPropertyEntry()].Add(maResponseAndReferenceDirections);
        }
    }
}
