/*
 * Keeps a recording display format and its three parts (X-axis type, Y-axis type and spectrum
 * amplitude scaling) in step with each other. CommonRecording.GetFormat splits a whole format into
 * its parts, and Restructure goes the other way by adding the three part values together. Each
 * constructor and ReplaceElement choose a direction based on what they were given.
 * AdjustMRDisplayFormat builds on ReplaceElement to force a spectrum scaling. The getters only
 * return the stored fields, so state changes only through the constructors and ReplaceElement.
 */
using System;
using EDM.RecordingInterface;
using Common;

namespace EDM.Recording
{
    /// <summary>
    /// 记录数据显示格式替换控件
    /// </summary>
    public class DisplayFormatController
    {
        private RecordingInterface.DisplayFormat displayFormat;//当前签名显示格式|Current display format signature

        private DisplayFormatX displayFormatX;//显示格式X轴类型|Displays the format of the X-axis Type

        private DisplayFormatY displayFormatY;//显示格式Y轴类型|Displays the format of the Y-axis type

        private _SpectrumScalingType spectrumScalingType;//频谱幅值表示形式|Spectrum amplitude representation

        /// <summary>
        /// 当前显示格式|The current display format
        /// </summary>
        public RecordingInterface.DisplayFormat DispFormat
        {
            get { return displayFormat; }
        }

        /// <summary>
        /// 获取X轴显示格式类型|Gets the X-axis display format type
        /// </summary>
        public DisplayFormatX XFormat
        {
            get { return displayFormatX; }
        }

        /// <summary>
        /// 获取Y轴显示格式类型|Gets the Y-axis display format type
        /// </summary>
        public DisplayFormatY YFormat
        {
            get { return displayFormatY; }
        }

        /// <summary>
        /// 获取频谱显示幅值格式类型|To obtain the amplitude of the spectrum display format type
        /// </summary>
        public _SpectrumScalingType SpecScalType
        {
            get { return spectrumScalingType; }
        }

        /// <summary>
        /// 默认初始化函数|The default initialization function
        /// </summary>
        public DisplayFormatController()
        {
            displayFormat = RecordingInterface.DisplayFormat.Unknown;
            displayFormatX = DisplayFormatX.Unknown;
            displayFormatY = DisplayFormatY.Unknown;
            spectrumScalingType = 0;
        }

        /// <summary>
        /// 根据记录签名数据表示模式进行初始化
        /// </summary>
        /// <param name="dispFmt"></param>
        public DisplayFormatController(RecordingInterface.DisplayFormat dispFmt)
        {
            displayFormat = dispFmt;
            // With Unknown the parts are not split out, so the three part fields keep their
            // language default of zero.
            if (dispFmt != RecordingInterface.DisplayFormat.Unknown)
                CommonRecording.GetFormat(out displayFormatX, out displayFormatY, out spectrumScalingType, dispFmt);
        }

        /// <summary>
        /// 根据显示轴形式|频谱显示幅值格式进行初始化
        /// </summary>
        /// <param name="xFmt">坐标X表示形式</param>
        /// <param name="yFmt">坐标Y表示形式</param>
        /// <param name="specType">频谱幅值格式</param>
        public DisplayFormatController(DisplayFormatX xFmt, DisplayFormatY yFmt, _SpectrumScalingType specType)
        {
            displayFormatX = xFmt;
            displayFormatY = yFmt;
            spectrumScalingType = specType;
            // The whole format is derived from the parts here, so it becomes Unknown if any part
            // is unset.
            Restructure();
        }

        /// <summary>
        /// 调整机械阻抗格式（奈奎斯特，贝克）为频谱格式
        /// </summary>
        /// <returns>返回调整后的记录格式</returns>
        public RecordingInterface.DisplayFormat AdjustMRDisplayFormat()
        {
            // Any scaling other than PSD or discrete spectrum peak, including an unset scaling of
            // zero, is replaced by PSD. The X and Y types are kept, so the result is still Unknown
            // if either of them is Unknown.
            if ((SpecScalType != _SpectrumScalingType.TIMS_SPCSCL_PSD) &&
                (SpecScalType != _SpectrumScalingType.TIMS_SPCSCL_DISCRETE_SPECTRUMPEAK))
            {
                ReplaceElement(_SpectrumScalingType.TIMS_SPCSCL_PSD);
            }
            return DispFormat;
        }

        /// <summary>
        /// 按参数复制替换内部元素
        /// </summary>
        /// <param name="replacer">要替换的对象，必须是DisplayFormat| DisplayFormatX|DisplayFormatY|_SpectrumScalingType其中之一</param>
        /// <returns>返回替换后当前记录格式</returns>
        public RecordingInterface.DisplayFormat ReplaceElement(Object replacer)
        {
            // Dispatch is by runtime type. Null or any other type falls to the last branch and
            // returns Unknown without changing any field.
            if (replacer is RecordingInterface.DisplayFormat)
            {
                displayFormat = (RecordingInterface.DisplayFormat) replacer;
                // Replacing with Unknown stores Unknown but leaves the X, Y and scaling fields as
                // they were. A later part replacement then rebuilds a format from those old parts.
                if (displayFormat != RecordingInterface.DisplayFormat.Unknown)
                    CommonRecording.GetFormat(out displayFormatX, out displayFormatY, out spectrumScalingType,
                                              displayFormat);
            }
            else if (replacer is DisplayFormatX)
            {
                displayFormatX = (DisplayFormatX) replacer;
                Restructure();
            }
            else if (replacer is DisplayFormatY)
            {
                displayFormatY = (DisplayFormatY) replacer;
                Restructure();
            }
            else if (replacer is _SpectrumScalingType)
            {
                spectrumScalingType = (_SpectrumScalingType) replacer;
                Restructure();
            }
            else
            {
                return RecordingInterface.DisplayFormat.Unknown;
            }
            return displayFormat;
        }

        /// <summary>
        /// Rebuilds the whole format from the three part fields, so callers must set the part
        /// first.
        /// </summary>
        private void Restructure()
        {
            // Zero counts as an unset scaling type, which is why the default constructor stores 0
            // there.
            if ((displayFormatX == DisplayFormatX.Unknown) ||
                (displayFormatY == DisplayFormatY.Unknown) ||
                (spectrumScalingType == 0))
            {
                displayFormat = RecordingInterface.DisplayFormat.Unknown;
                return;
            }
            // The format is the plain integer sum of the three part values, cast without a range
            // check. It names a real format only when the part values add up to a member of
            // DisplayFormat.
            int sum = (int) displayFormatX + (int) displayFormatY + (int) spectrumScalingType;
            displayFormat = (RecordingInterface.DisplayFormat) sum;            
        }

    }
}
