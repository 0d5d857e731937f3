namespace Common
{
    /// <summary>
    /// An object that writes itself into, and reads itself back from, an XML node of an ATFX file
    /// (its SaveToXML and LoadFromXML); no member is called through the interface.
    /// </summary>
    public interface IXmlSerializer
    {
    }
}
