/*
 * Reads and writes fixed-width text record lines, where each line is an ordered set of fields and
 * each field has its own width and data type. A subclass passes its record index and field layout
 * to the abstract base, which copies the layout. The base parses a line by cutting consecutive
 * slices of each field's width, fills fields from typed values in SetFieldValue, and rebuilds the
 * text by joining the fields in order. Some subclasses check a header before parsing, one
 * reformats a parsed date, and several switch to space-separated parsing when IsExternalUFFLine is
 * set. Set that flag before calling FromString, because those overrides read it to choose how to
 * parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace EDM.Recording
{
    /// <summary>
    /// Base for one line of a record: it owns a private copy of the field layout and a list of
    /// fields that is filled either by FromString or, on first index access, with empty values.
    /// </summary>
    public abstract class UFFRecordLine
    {
        #region 构造函数
        /// <summary>
        /// Only the first _fieldCapacity entries of _fieldInfo are read, so the array must hold at
        /// least that many; the field list starts empty and is filled later by parsing or by the
        /// indexer.
        /// </summary>
        protected UFFRecordLine(uint _recordIndex, uint _fieldCapacity, FieldInformation[] _fieldInfo)
        {
            this.recordIndex = _recordIndex;
            this.fieldCapacity = _fieldCapacity;

            //深拷贝基本字段信息, 防止横行对所属记录字段操作修改
            this.fieldsInfo = new FieldInformation[this.fieldCapacity];
            // Each line gets its own FieldInformation objects, so the space-separated parsers
            // below can replace entries with token-sized widths without touching the layout arrays
            // of other line instances.
            for (int i = 0; i < this.fieldCapacity; i++)
            {
                this.fieldsInfo[i] = new FieldInformation(_fieldInfo[i]);
            }

            // The list is created empty here, so Count is 0 until FromString runs or the indexer
            // fills it.
            this.fields = new List<UFFRecordField>((int)_fieldCapacity);
        }
        #endregion

        #region 记录信息
        /// <summary>
        /// The attribute only records the default for designers and serializers; the auto-property
        /// itself starts as false because that is the bool default.
        /// </summary>
        [DefaultValue(false)]
        public bool IsExternalUFFLine { get; set; }

        /// <summary>
        /// Set once in the constructor and used as the expected number of fields by parsing,
        /// SetFieldValue and the indexer.
        /// </summary>
        private readonly uint fieldCapacity;            //字段数量 用于横行对字段
        public uint RecordIndex { get { return this.recordIndex; } }
        public uint FieldCapacity { get { return this.fieldCapacity;} }

        /// <summary>
        /// 记录字段编码信息列表
        /// </summary>
        private readonly FieldInformation[] fieldsInfo;

        /// <summary>
        /// 记录字段信息列表 用于UFFRecord索引
        /// </summary>
        private List<UFFRecordField> fields;
        /// <summary>
        /// Returns the live list rather than a copy, so callers and the space-separated parsers can
        /// clear or add fields directly.
        /// </summary>
        public IList<UFFRecordField> Fields { get { return fields; } }        

        /// <summary>
        /// 记录类型
        /// </summary>
        private readonly uint recordIndex;

        /// <summary>
        /// 基本字段索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual UFFRecordField this[int index]
        {
            // On first access after construction, or after the list has been cleared, one field
            // per layout entry is created with an empty value, so a line that was never parsed can
            // still be filled by SetFieldValue.
            get
            {
                if (fields == null || fields.Count == 0)
                {
                    fields = new List<UFFRecordField>((int)fieldCapacity);
                    for (int i = 0; i < fieldCapacity; i++)
                        fields.Add(new UFFRecordField("", fieldsInfo[i]));
                }

                // After a parse that stopped early the list can hold fewer than FieldCapacity
                // fields, so an index below FieldCapacity can still be out of range here.
                if (index < 0 || index >= fields.Count)
                    throw new ArgumentOutOfRangeException("public virtual UFFRecordField this[int index]");
                return fields[index];
            }
        }

        /// <summary>
        /// 基本字段编码信息列表
        /// </summary>
        public FieldInformation[] FieldsInfo { get { return fieldsInfo;} }

        /// <summary>
        /// 使用指定的值更新UFFRecord各横行字段的值
        /// </summary>
        /// <param name="values">指定的值</param>
        /// <returns>是否成功更新记录字段</returns>
        public virtual bool SetFieldValue(params object[] values)
        {
            // Values are matched to fields by position, so the count must equal FieldCapacity
            // exactly; on a mismatch nothing is changed and false is returned.
            if (values == null || values.Length != this.FieldCapacity)
                return false;

            for (int i = 0; i < values.Length; i++)
            {
                // Goes through the indexer so that fields are created on demand if the line has
                // not been parsed yet.
                var field = this[i];
                if (field.DataType.IsEnum)
                {
                    // Enums other than ResponseReferenceDirection are stored as their integer
                    // value, for example an enum member with value 3 becomes "3".
                    if (field.DataType != typeof(Common.ResponseReferenceDirection))
                    {
                        field.DataString = ((int) values[i]).ToString();
                    }
                    else
                    {
                        // ResponseReferenceDirection values are shifted down by 6 before being
                        // written, for example a member with value 9 is stored as "3".
                        int Temp_ResponseDirection = 6;
                        field.DataString = ((int)values[i] - Temp_ResponseDirection).ToString(CultureInfo.InvariantCulture);
                    }
                    continue;
                }

                // DateTime values get a fixed text layout instead of the general conversion below,
                // so the written form does not depend on the current culture's date pattern.
                if (field.DataType == typeof (DateTime))
                {
                    var eValue = (DateTime) values[i];
                    // Day first, then the month abbreviation in invariant culture, for example
                    // "05-Mar-24 13:07:09". The field width still applies when the field is
                    // written.
                    var eDateDataString = eValue.ToString("dd-MMM-yy HH:mm:ss",
                        DateTimeFormatInfo.InvariantInfo);
                    field.DataString = eDateDataString;
                    continue;
                }
                
                // All other types are written in the invariant culture, so numbers keep a
                // decimal point whatever the current culture.
                field.DataString = Convert.ToString(values[i], CultureInfo.InvariantCulture);
            }

            return true;
        }
        #endregion

        #region 字符串解析
        /// <summary>
        /// Cuts the line into consecutive slices, one per field, using each field's width from
        /// FieldsInfo, and replaces any fields held before; it returns this on success or null on
        /// failure.
        /// </summary>
        public virtual UFFRecordLine FromString(string strLine)
        {
            if (strLine == null)
                return null;

            // Clears the backing list directly, so earlier fields, including the empty ones the
            // indexer creates, are discarded before the new ones are added.
            this.fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                // Widths are taken from FieldsInfo at call time, so a width replaced by a
                // space-separated parse of this same instance also applies here.
                int width = (int)FieldsInfo[i].FieldWidth;

                string value;
                UFFRecordField field;

                //当剩余字符串不够截取时,直接使用
                if (strLine.Length < width)
                {
                    // A short remainder becomes the last field as it is, and parsing stops. For
                    // example, with widths 6 and 10 and the input "    58abc", the second field
                    // gets "abc". If the input ends exactly on a field boundary, the next field
                    // gets an empty string.
                    value = strLine;
                    field = new UFFRecordField(value, FieldsInfo[i]);
                    fields.Add(field); //添加字段
                    break;
                }

                // Each field takes exactly width characters from the front, and the rest of the
                // line is kept for the following fields.
                value = strLine.Substring(0, width); //截取该字段的UFF字符值
                strLine = strLine.Substring(width); //整行UFFRecord字符串减去已解析字段值

                field = new UFFRecordField(value, FieldsInfo[i]);
                fields.Add(field); //添加字段                
            }

            //没有读取足够的字段数目,读取出错            
            if (i < FieldCapacity - 1)
                return null;
            // The check above accepts a line that stopped early only on the last field. For a
            // 10-field layout, a break at i = 9 is accepted, but a break at i = 8 returns null,
            // with the fields read so far left in the list.
            return this;
        }
        #endregion

        /// <summary>
        /// 返回横行的UFF字符值
        /// </summary>
        /// <returns>横行的UFF字符值</returns>
        public override string ToString()
        {
            // Concatenates each field's own text in list order, so the output holds only the
            // fields currently in the list.
            var sb = new StringBuilder();
            foreach (var field in fields)
            {
                sb.Append(field.ToString());
            }
            return sb.ToString();
        }

    }

    /// <summary>
    /// Header line made of a single 6-wide integer field, with record index 0.
    /// </summary>
    internal class UFFRecordLineSub00 : UFFRecordLine
    {
        public UFFRecordLineSub00(): 
            base(0,1, new FieldInformation[]{
                new FieldInformation(6,typeof(int))}){}
        /// <summary>
        /// Accepts only a line whose header is the token "58": an external line must trim to
        /// exactly "58", and any other line must start with "    58" followed only by whitespace.
        /// Anything else returns null without parsing.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            if ((IsExternalUFFLine && !strLine.Trim().Equals("58")) || (!IsExternalUFFLine && (!strLine.Substring(0, 6).Equals("    58")||!(strLine.Substring(6).Trim()==""))))
            {
                return null;

            }
                    
            return base.FromString(strLine);
        }
    }

    /// <summary>
    /// Ten-field header line with record index 0, whose widths add up to 79 characters.
    /// </summary>
    internal class UFFRecordLineSub00_Bin : UFFRecordLine
    {
        public UFFRecordLineSub00_Bin()
            : base(0, 10, new[]{
				new FieldInformation((uint)6, typeof(int)),
				new FieldInformation((uint)1, typeof(char)),
				new FieldInformation((uint)6, typeof(Binary_ByteOrder)),
                new FieldInformation((uint)6, typeof(Binary_FloatPointFormat)),
                new FieldInformation((uint)12, typeof(int)),
				new FieldInformation((uint)12, typeof(long)),				
				new FieldInformation((uint)6, typeof(int)),
				new FieldInformation((uint)6, typeof(int)),
                new FieldInformation((uint)12, typeof(int)),
                new FieldInformation((uint)12, typeof(int))}){}
        /// <summary>
        /// Requires the first seven characters to be "    58b" before using the fixed-width parse;
        /// the eighth character onward is still sliced by the base from position 0, so the first
        /// field is "    58".
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            if (!(strLine.Substring(0, 7).Equals("    58b")))
                return null;
            return base.FromString(strLine);
        }
    }

    /// <summary>
    /// Single 80-wide text field with record index 1; the base parse is used unchanged.
    /// </summary>
    internal class UFFRecordLineSub01 : UFFRecordLine
    {
        public UFFRecordLineSub01(): 
            base(1, 1, new FieldInformation[]{
                new FieldInformation(80, typeof(string))}){}
    }

    /// <summary>
    /// Same single 80-wide text layout as record index 1, here for record index 2.
    /// </summary>
    internal class UFFRecordLineSub02 : UFFRecordLine
    {
        public UFFRecordLineSub02() :
            base(2, 1, new FieldInformation[]{
                new FieldInformation(80, typeof(string))}){}
    }

    /// <summary>
    /// Single 80-wide DateTime field with record index 3.
    /// </summary>
    internal class UFFRecordLineSub03 : UFFRecordLine
    {
        public UFFRecordLineSub03() :
            base(3, 1, new FieldInformation[]{
                new FieldInformation(80, typeof(DateTime))}){}

        public override UFFRecordLine FromString(string strLine)
        {
            // DateTime.TryParse uses the current culture; text that it cannot read as a date is
            // stored unchanged through the fixed-width parse.
            if (!DateTime.TryParse(strLine, out var dt))
                return base.FromString(strLine); //解析值为DateTime值或其他值

            // Parsed dates are normalised to day first, with an en-US month abbreviation, for
            // example "05-Mar-24 13:07:09", the order SetFieldValue writes.
            var strFormat = dt.ToString("dd'-'MMM'-'yy HH':'mm':'ss",new CultureInfo("en-US", false).DateTimeFormat);
            // The reformatted text is 17 characters, so it fits in the 80-wide field as a short
            // last field.
            return base.FromString(strFormat);
        }
    }

    /// <summary>
    /// Single 80-wide text field with record index 4; the base parse is used unchanged.
    /// </summary>
    internal class UFFRecordLineSub04 : UFFRecordLine
    {
        public UFFRecordLineSub04() :
            base(4, 1, new FieldInformation[]{
                new FieldInformation(80, typeof(string))}){}
    }

    /// <summary>
    /// Single 80-wide text field with record index 5; the base parse is used unchanged.
    /// </summary>
    internal class UFFRecordLineSub05 : UFFRecordLine
    {
        public UFFRecordLineSub05() :
            base(5, 1, new FieldInformation[]{
                new FieldInformation(80, typeof(string))}){}
    }

    /// <summary>
    /// Ten-field layout with record index 6, including two ResponseReferenceDirection fields that
    /// SetFieldValue writes with the shift of 6.
    /// </summary>
    internal class UFFRecordLineSub06 : UFFRecordLine
    {
        public UFFRecordLineSub06():
            base(6, 10, new FieldInformation[]{
                new FieldInformation(5, typeof(Common.FunctionType)),                
                new FieldInformation(10, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(10, typeof(int)),                
                new FieldInformation(11, typeof(string)),
                new FieldInformation(10, typeof(int)),
                new FieldInformation(4, typeof(Common.ResponseReferenceDirection)),
                new FieldInformation(11, typeof(string)),
                new FieldInformation(10, typeof(int)),
                new FieldInformation(4, typeof(Common.ResponseReferenceDirection))}){}

        /// <summary>
        /// Non-external lines use the fixed widths; external lines are split on spaces instead, one
        /// token per field.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            if (strLine == null)
                return null;

            // Trimming first means the first token starts at position 0; the Trim after each cut
            // also removes runs of spaces between tokens.
            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                // Only the space character separates tokens, so tokens joined by tabs are read as
                // one token.
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    // When no space is left, the rest of the line is used only for the last field;
                    // an earlier field gets an empty value and is skipped, so the count check
                    // below fails.
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                // Skipped fields leave gaps, so the number of added fields can be lower than
                // FieldCapacity.
                if (string.IsNullOrEmpty(value))
                    continue;

                // The width becomes the token length, so ToString and later fixed-width parses of
                // this instance use the token sizes. For example, the token "12" sets width 2. The
                // change only affects this line's own copy of the layout.
                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }

    /// <summary>
    /// Six-field layout with record index 7; external lines are split on spaces the same way as in
    /// record index 6.
    /// </summary>
    internal class UFFRecordLineSub07 : UFFRecordLine
    {
        public UFFRecordLineSub07() :
            base(7, 6, new FieldInformation[]{
                new FieldInformation(10, typeof(R7F1_OrdinateDataType)),
                new FieldInformation(10, typeof(Int64)),
                new FieldInformation(10, typeof(int)),
                new FieldInformation(13, typeof(float)),
                new FieldInformation(13, typeof(float)),
                new FieldInformation(13, typeof(float))}) { }
        /// <summary>
        /// Same space-separated parse as record index 6. On the last field only the next token is
        /// taken, so tokens beyond the sixth are dropped.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            // A null line is rejected only on the external path; the fixed-width path performs its
            // own null check.
            if (strLine == null)
                return null;

            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                if (string.IsNullOrEmpty(value))
                    continue;

                // Resizes this instance's layout entry to the token length, as in the record 6
                // parser.
                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }

    /// <summary>
    /// Six-field layout with record index 8; record indexes 9, 10 and 11 declare the same widths
    /// and types.
    /// </summary>
    internal class UFFRecordLineSub08 : UFFRecordLine
    {
        public UFFRecordLineSub08() :
            base(8, 6, new FieldInformation[]{
                new FieldInformation(10, typeof(R8F1_SpecificDataType)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(21, typeof(string)),
                new FieldInformation(21, typeof(string))}) { }

        /// <summary>
        /// External lines are tokenised on spaces and must give exactly six non-empty tokens, for
        /// example "1 2 3 4 a b"; otherwise null is returned.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            if (strLine == null)
                return null;

            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                if (string.IsNullOrEmpty(value))
                    continue;

                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }

    /// <summary>
    /// Same layout as record index 8, here with record index 9.
    /// </summary>
    internal class UFFRecordLineSub09 : UFFRecordLine
    {
        public UFFRecordLineSub09():
            base(9, 6, new FieldInformation[]{
                new FieldInformation(10, typeof(R8F1_SpecificDataType)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(21, typeof(string)),
                new FieldInformation(21, typeof(string))}){}

        /// <summary>
        /// Same space-separated parse as record index 8, with the same rule of exactly six tokens.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            if (strLine == null)
                return null;

            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                if (string.IsNullOrEmpty(value))
                    continue;

                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }

    /// <summary>
    /// Same layout as record index 8, here with record index 10.
    /// </summary>
    internal class UFFRecordLineSub10 : UFFRecordLine
    {
        public UFFRecordLineSub10():
            base(10, 6, new FieldInformation[]{ 
                new FieldInformation(10, typeof(R8F1_SpecificDataType)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(21, typeof(string)),
                new FieldInformation(21, typeof(string))}){}

        /// <summary>
        /// Same space-separated parse as record index 8; each parsed field's width is reset to its
        /// token length.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            if (strLine == null)
                return null;

            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                if (string.IsNullOrEmpty(value))
                    continue;

                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }

    /// <summary>
    /// Same layout as record index 8, here with record index 11.
    /// </summary>
    internal class UFFRecordLineSub11 : UFFRecordLine
    {
        public UFFRecordLineSub11():
            base(11, 6, new FieldInformation[]{ 
                new FieldInformation(10, typeof(R8F1_SpecificDataType)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(5, typeof(int)),
                new FieldInformation(21, typeof(string)),
                new FieldInformation(21, typeof(string))}){}

        /// <summary>
        /// Same space-separated parse as record index 8; a null or short external line returns
        /// null, and the list keeps whatever fields were added before the failure.
        /// </summary>
        public override UFFRecordLine FromString(string strLine)
        {
            //需要考虑不能用固定宽度解析读取该记录
            if (!IsExternalUFFLine)
                return base.FromString(strLine);

            if (strLine == null)
                return null;

            strLine = strLine.Trim();
            this.Fields.Clear();
            int i = 0;
            //根据字段类型,截取UFFRecord的字符串值
            for (; i < FieldCapacity; i++)
            {
                int indexOfBlank = strLine.IndexOf(" ");
                string value = "";
                if (indexOfBlank != -1)
                {
                    value = strLine.Substring(0, indexOfBlank);
                    strLine = strLine.Substring(indexOfBlank).Trim();
                }
                else
                {
                    if (i == FieldCapacity - 1)
                        value = strLine;
                }

                if (string.IsNullOrEmpty(value))
                    continue;

                FieldsInfo[i] = new FieldInformation((uint)value.Length, FieldsInfo[i].FieldType);
                var field = new UFFRecordField(value, FieldsInfo[i]);
                Fields.Add(field); //添加字段
            }

            //没有读取足够的字段数目,读取出错                        
            if (i < FieldCapacity - 1 || Fields.Count != FieldCapacity)
                return null;
            return this;
        }
    }
}
