using System.Xml;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.NVH
{
	public class NVHLocalColumn : AoLocalColumn
	{
		protected NVHAxisType axistype;

		public NVHLocalColumn()
		{
		}

		/// <summary>
		/// Copies only when the source is an independent column; otherwise the new column keeps
		/// default values.
		/// </summary>
		public NVHLocalColumn(AoLocalColumn nvhLocalColumn)
		{
			if (nvhLocalColumn.Independent == 1)
			{
				// The fields copied below are read from newAxis without a null check, so a source
				// that is not an NVHLocalColumn throws here.
				NVHLocalColumn newAxis = nvhLocalColumn as NVHLocalColumn;
				if (newAxis != null)
				{
					axistype = newAxis.axistype;
				}

				Description = newAxis.Description;
				if (newAxis.ExternalComponent != null)
				{
					ExternalComponent = newAxis.ExternalComponent;
				}

				Flags = newAxis.Flags;
				if (newAxis.GenerationParameters != null)
				{
					GenerationParameters = newAxis.GenerationParameters;
				}

				GlobalFlag = newAxis.GlobalFlag;
				Independent = newAxis.independent;
				Maximum = newAxis.Maximum;
				measQuantityId = newAxis.MeasQuantityId;
				if (newAxis.MeasurementQuantity != null)
				{
					MeasurementQuantity = newAxis.MeasurementQuantity;
				}

				MeasurementQuantityIndex = newAxis.MeasurementQuantityIndex;

				Minimum = newAxis.Minimum;
				RawDataType = newAxis.RawDataType;
				SequenceType = newAxis.SequenceType;
			}
		}


		public NVHAxisType AxisType
		{
			get => axistype;
			set => axistype = value;
		}

		/// <summary>
		/// Axis type is always written, even when left at its default value.
		/// </summary>
		public override void SaveToXML(XmlNode node)
		{
			base.SaveToXML(node);
			Utils.AddChild(node, CommonConstant.AxisType, AxisType);
		}
	}
}
