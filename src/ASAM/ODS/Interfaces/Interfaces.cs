namespace ASAM.ODS.Interfaces
{
    /// <summary>
    /// Application relation named by ApplicationRelationInstanceElementSeq; no member is used.
    /// </summary>
    public interface IApplicationRelation
    {
    }

    /// <summary>
    /// Instance element named by ApplicationRelationInstanceElementSeq; no member is used.
    /// </summary>
    public interface IInstanceElement
    {
    }
}
