/*
 * Contract for a named instance attribute that exposes its underlying AttributeObject.
 */
namespace ASAM.ODS.BaseModel
{
    public interface IInstanceAttributeAbstract
    {
        string Name
        {
            get;
            set;
        }

        AttributeObject Base { get; }
    }
}
