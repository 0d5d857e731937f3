using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// Common identity and metadata of an ASAM ODS instance.
    /// </summary>
    public interface IAsamEntity
    {
        /// <summary>
        /// Get the name of the Aso instance
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Get or set the description of the Aso instance
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Get or set the version of the Aso instance
        /// </summary>
        string Version { get; set; }
        /// <summary>
        /// Get or set the version date of the Aso instance
        /// </summary>
        DateTime VersionDate { get; set; }
        /// <summary>
        /// Get or set the mime type of the Aso instance
        /// </summary>
        string MimeType { get; set; }
        /// <summary>
        /// Get or set the external reference of the Aso instance
        /// </summary>
        List<T_EXTERNALREFERENCE> ExternalReference { get; set; }
        /// <summary>
        /// Get or set the object type
        /// </summary>
        ulong ObjectType { get; set; }
        /// <summary>
        /// Get the unique identifier of the Aso instance
        /// </summary>
        ulong Id { get; }
    }
}
