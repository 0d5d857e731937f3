using System;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// 'ExternalComponent' describes the external data link with a physical and a logical part. 
    /// For a definition of the allowed data sequence layouts for these external data files, 
    /// see the descriptions of AoLocalColumn and AoScalarMeasurement respectively. 
    /// </summary>
    [Serializable]
    public class AoExternalComponent : AsamBaseEntity
    {
        private Int64 ordinalNumber = 0;
        // Name of the file containing the flags of the measured channel
        private String flagsFilenameURL = null;
        // Start of the flags in bytes from beginning of file
        private Int64 flagsStartOffset = 0;

        #region Constants
        /// <summary>
        /// The base entity type of this instance
        /// </summary>
        public const Int64 BID = 40;
        #endregion

        #region Member Variable

        // for the physical part
        /// <summary>
        /// The length in bytes of the entire component.
        /// </summary>
        protected Int64 length = 0;
        /// <summary>
        /// Name (or URL?) of the file containing the measured data.
        /// </summary>
        protected String filenameURL = null;
        /// <summary>
        /// Enumerated type to be used for decoding the measured data.
        /// </summary>
        protected TypeSpec valueType = TypeSpec.DT_BLOB;
        /// <summary>
        /// Start of column in bytes from beginning of file.
        /// </summary>
        protected Int64 startOffset = 0;
        /// <summary>
        /// Difference in bytes between the start of consecutive tuples (or tuple records).
        /// </summary>
        protected Int64 blockSize = 0;
        /// <summary>
        /// Tuples contained in each block.
        /// Where blocks are defined in terms of blocksizes
        /// </summary>
        protected Int64 valuePerBlock = 0;
        /// <summary>
        /// Offset in bytes from start of each value 
        /// ( for the first tuple in the block).
        /// </summary>
        protected Int64 valueOffset = 0;

        /// <summary>
        /// Local Column the component belongs to
        /// This is a navigaion property.
        /// </summary>
        protected AoLocalColumn localColumn = null;
        /// <summary>
        /// Id of the local column.
        /// It is a navigational attribute, but it must also be available as a property.
        /// </summary>
        protected UInt64 localColumnID = 0;
        #endregion Member Variable

        #region Properties
        /// <summary>
        /// This property returns the ordinal number of the component.
        /// In case of a scalar or multidimensional array components, this number is 0 or null.
        /// In case of a tensor, the rank determines the number of AoExternalComponent instances.
        /// A component with the n-th ordinal number holds the values along the n-th rank.
        /// </summary>
        public Int64 OrdinalNumber
        {
            get { return ordinalNumber; }
            set { ordinalNumber = value; }
        }

        /// <summary>
        /// The length in bytes of the entire component.
        /// </summary>
        public Int64 Length
        {
            get { return length; }
            set { length = value; }
        }
        /// <summary>
        /// Name (or URL?) of the file containing the measured data.
        /// </summary>
        public String FilenameURL
        {
            get { return filenameURL; }
            set { filenameURL = value; }
        }
        /// <summary>
        /// Enumerated type to be used for decoding the measured data.
        /// </summary>
        public TypeSpec ValueType
        {
            get { return valueType; }
            set { valueType = value; }
        }
        /// <summary>
        /// Start of column in bytes from beginning of file.
        /// </summary>
        public Int64 StartOffset
        {
            get { return startOffset; }
            set { startOffset = value; }
        }
        /// <summary>
        /// Difference in bytes between the start of consecutive tuples (or tuple records).
        /// </summary>
        public Int64 BlockSize
        {
            get { return blockSize; }
            set { blockSize = value; }
        }
        /// <summary>
        /// Tuples contained in each block.
        /// Where blocks are defined in terms of blocksizes
        /// </summary>
        public Int64 ValuePerBlock
        {
            get { return valuePerBlock; }
            set { valuePerBlock = value; }
        }
        /// <summary>
        /// Offset in bytes from start of each value
        /// ( for the first tuple in the block).
        /// </summary>
        public Int64 ValueOffset
        {
            get { return valueOffset; }
            set { valueOffset = value; }
        }
        /// <summary>
        /// Name (or URL?) of the file containing the flags of the measured channel
        /// </summary>
        public String FlagsFilenameURL
        {
            get { return flagsFilenameURL; }
            set { flagsFilenameURL = value; }
        }
        /// <summary>
        /// Start of the flags column in bytes from beginning of file.
        /// </summary>
        public Int64 FlagsStartOffset
        {
            get { return flagsStartOffset; }
            set { flagsStartOffset = value; }
        }

        /// <summary>
        /// Local Column the component belongs to
        /// This is a navigaion property.
        /// </summary>
        public AoLocalColumn LocalColumn
        {
            get { return localColumn; }
            set
            {
                if (value != null)
                {
                    localColumn = value;
                    // A null assignment is ignored and keeps the previous column. The id is copied
                    // at assignment, so a later change of the column's Id is not reflected in
                    // LocalColumnID.
                    localColumnID = localColumn.Id;
                }
            }
        }
        /// <summary>
        /// Id of the local column.
        /// </summary>
        public UInt64 LocalColumnID
        {
            get { return localColumnID; }
            set { localColumnID = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// This method load the external component from XML.
        /// </summary>
        /// <param name="node">the node of the xml document contains description of the external component</param>
        public override void LoadFromXML(XmlNode node)
        {
            // The identifier element holds the file name of the external data.
            Utils.ReadChild(node, CommonConstant.identifier, NamespacePrefix, NsMgr, ref filenameURL);

            Utils.ReadChild(node, CommonConstant.datatype, NamespacePrefix, NsMgr, ref valueType);
            Utils.ReadChild(node, CommonConstant.length, NamespacePrefix, NsMgr, ref length);
            // The description is read and written only for blob components, matching SaveToXML.
            if (valueType == TypeSpec.DT_BLOB)
            {
                Utils.ReadChild(node, CommonConstant.description, NamespacePrefix, NsMgr, ref m_description);
            }
            Utils.ReadChild(node, CommonConstant.inioffset, NamespacePrefix, NsMgr, ref startOffset);
            Utils.ReadChild(node, CommonConstant.blocksize, NamespacePrefix, NsMgr, ref blockSize);
            Utils.ReadChild(node, CommonConstant.valperblock, NamespacePrefix, NsMgr, ref valuePerBlock);
            Utils.ReadChild(node, CommonConstant.valoffsets, NamespacePrefix, NsMgr, ref valueOffset);
        }
        /// <summary>
        /// This method save the external component to XML.
        /// </summary>
        /// <param name="node">the node of the xml document to write the external component to</param>
        public override void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.identifier, filenameURL);
            // The value type is written by its enum member name, which is the form read back into
            // TypeSpec on load.
            Utils.AddChild(node, CommonConstant.datatype, valueType.ToString());
            Utils.AddChild(node, CommonConstant.length, length);
            if (valueType == TypeSpec.DT_BLOB)
            {
                Utils.AddChild(node, CommonConstant.description, m_description);
            }
            Utils.AddChild(node, CommonConstant.inioffset, startOffset);
            Utils.AddChild(node, CommonConstant.blocksize, blockSize);
            Utils.AddChild(node, CommonConstant.valperblock, valuePerBlock);
            Utils.AddChild(node, CommonConstant.valoffsets, valueOffset);
        }

        /// <summary>
        /// Returns a start offset for the specified frame relative to the beginning of the file.
        /// </summary>
        /// <param name="frameIndex">Zero-based frame index.</param>
        /// <returns>Start index of the corresponding data.</returns>
        public Int64 GetDataOffset(Int64 frameIndex)
        {
            // The offset is start plus one block per frame plus the value offset. For example,
            // StartOffset 100, BlockSize 16, ValueOffset 4 and frame 3 give 100 + 48 + 4 = 152.
            // ValuePerBlock does not take part, so each frame is one whole block. The product is
            // computed as Int64 in the default unchecked context and wraps on overflow rather than
            // throwing.
            return StartOffset + BlockSize * frameIndex + ValueOffset;
        }
        #endregion
    }
}
