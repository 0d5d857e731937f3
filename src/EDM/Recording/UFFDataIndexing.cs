/*
 * Adds UFF-specific columns to the signal indexing table and fills them for each signal from the
 * UFF file header at that signal's index. FillPropertyGroups declares nine columns and
 * AddUFFAttributes appends nine values through successive NextPropertyEntry calls, so the order in
 * both must stay the same. Signals that are not UFFSignal receive only the base properties.
 */
using Common;
using EDM.RecordingInterface;
using System;
using System.Xml.Linq;

namespace EDM.Recording
{
    public class UFFDataIndexing : CommonDataIndexing
    {
        public UFFDataIndexing() : base(RecordingType.UFF_ASCII) { }


        /// <summary>
        /// Column order is the order AddUFFAttributes fills: function type, response entity, node
        /// and direction, reference entity, node and direction, DOFs, unit. Seven columns are
        /// tagged with modal-analysis members; function type and unit have no tag.
        /// </summary>
        protected override void FillPropertyGroups()
        {
            base.FillPropertyGroups();

            AddIndexingColumn("Function Type", typeof(FunctionType), false);
            AddIndexingColumn("Response Entity", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_ResponseEntity;
            AddIndexingColumn("Response Node", typeof(int), true).Tag = SignalPropertyMembers.ModalAnalysis_ResponseID;
            AddIndexingColumn("Response Direction", typeof(ResponseReferenceDirection), true).Tag = SignalPropertyMembers.ModalAnalysis_ResponseDirection;
            AddIndexingColumn("Reference Entity", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_ReferenceEntity;
            AddIndexingColumn("Reference Node", typeof(int), true).Tag = SignalPropertyMembers.ModalAnalysis_ReferenceID;
            AddIndexingColumn("Reference Direction", typeof(ResponseReferenceDirection), true).Tag = SignalPropertyMembers.ModalAnalysis_ReferenceDirection;
            AddIndexingColumn("DOFs", typeof(string), false).Tag = SignalPropertyMembers.ModalAnalysis_DOF;
            AddIndexingColumn("Unit", typeof(string), false);
        }
        protected override void AddSignalProperties(ISignal signal)
        {
            base.AddSignalProperties(signal);
            UFFSignal uffSignal = signal as UFFSignal;
            if (uffSignal != null) {
                AddUFFAttributes(uffSignal);
            }
            
        }

        /// <summary>
        /// Gets the header by casting the owning recording to UFFRecording and indexing Headers
        /// with the signal index. The owner must therefore be a UFFRecording with a header at that
        /// position.
        /// </summary>
        private void AddUFFAttributes(UFFSignal uffSig)
        {
            UFFFileHeader uffHeader = (uffSig.Recording as UFFRecording).Headers[(int)uffSig.SignalIndex];
            propertyGroups[NextPropertyEntry()].Add(uffHeader.FunctionType);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ResponseEntityName);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ResponseNode);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ResponseDirection);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ReferenceEntityName);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ReferenceNode);
            propertyGroups[NextPropertyEntry()].Add(uffHeader.ReferenceDirection);

            // Builds the DOF text by inserting the node number before the first axis letter of
            // each direction text. E.g. if Find returns "+X" for response node 12 and "Y" for
            // reference node 3, the result is "+12X:3Y".
            ResponseReferenceDirectionList drdlist = new ResponseReferenceDirectionList();
            string responseDirection = ((EnumString<ResponseReferenceDirection>)drdlist).Find(uffHeader.ResponseDirection);
            // Texts longer than two characters are dropped, leaving only the node number. When no
            // axis letter is present, the number goes at the front.
            if (responseDirection.Length > 2)
                responseDirection = string.Empty;
            int i = responseDirection.IndexOfAny(new char[] { 'X', 'Y', 'Z', 'P', 'T', 'R' });
            if (i == -1) i = 0;
            responseDirection = responseDirection.Insert(i, uffHeader.ResponseNode.ToString());

            string referenceDirection = ((EnumString<ResponseReferenceDirection>)drdlist).Find(uffHeader.ReferenceDirection);
            if (referenceDirection.Length > 2)
                referenceDirection = string.Empty;
            i = referenceDirection.IndexOfAny(new char[] { 'X', 'Y', 'Z', 'P', 'T', 'R' });
            if (i == -1) i = 0;
            referenceDirection = referenceDirection.Insert(i, uffHeader.ReferenceNode.ToString());
            string ordnum = string.Format("{0}:{1}", responseDirection, referenceDirection);
            propertyGroups[NextPropertyEntry()].Add(ordnum);

            // Replaces "^2" with a superscript two in the ordinate unit, e.g. "m/s^2" is shown as
            // "m/s²".
            propertyGroups[NextPropertyEntry()].Add(uffHeader.OrdiNumUnit.Replace("^2", "²"));
        }
    }
}
