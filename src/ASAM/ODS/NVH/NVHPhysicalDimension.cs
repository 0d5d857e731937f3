/*
 * Overrides the dimension arithmetic so that Add, Sub, Mul and Div each create a new empty
 * NVHPhysicalDimension. Each passes it, with the operand or integer factor, to the matching
 * internal helper of the base class, which means every result is built on an NVH-typed instance.
 */
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.NVH
{
    public class NVHPhysicalDimension : AoPhysicalDimension
    {
        protected override AoPhysicalDimension Add(AoPhysicalDimension d2)
        {
            NVHPhysicalDimension d1 = new NVHPhysicalDimension();
            return internalAdd(d1, d2);
        }
        protected override AoPhysicalDimension Sub(AoPhysicalDimension d2)
        {
            NVHPhysicalDimension d1 = new NVHPhysicalDimension();
            return internalSub(d1, d2);
        }
        protected override AoPhysicalDimension Mul(int n)
        {
            NVHPhysicalDimension d1 = new NVHPhysicalDimension();
            return internalMul(d1, n);
        }
        protected override AoPhysicalDimension Div(int n)
        {
            NVHPhysicalDimension d1 = new NVHPhysicalDimension();
            return internalDiv(d1, n);
        }
    }
}
