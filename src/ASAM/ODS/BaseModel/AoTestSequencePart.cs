/*
 * A sequence part that can nest: it links upward either to the top sequence or to a parent part.
 * Its override sets ParentTestSequencePart on an added child only when the base add succeeds.
 */
namespace ASAM.ODS.BaseModel
{
    public class AoTestSequencePart : AoTestSequenceAbstract
    {
        new public const long BID = 26;

        protected AoTestSequence parentTestSequence = null;
        protected AoTestSequencePart parentTestSequencePart = null;

        public AoTestSequence ParentTestSequence
        {
            get
            {
                return parentTestSequence;
            }
            set
            {
                parentTestSequence = value;
            }
        }
        public AoTestSequencePart ParentTestSequencePart
        {
            get
            {
                return parentTestSequencePart;
            }
            set
            {
                parentTestSequencePart = value;
            }
        }

        public override bool AddTestSequencePart(AoTestSequencePart testSequencePart)
        {
            if (base.AddTestSequencePart(testSequencePart))
            {
                // The child's ParentTestSequence is not touched, so a part reached both ways can
                // hold both links.
                testSequencePart.ParentTestSequencePart = this;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
