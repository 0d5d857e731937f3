/*
 * Adds an axis type to the base local column, writes it after the base elements on save, and has a
 * constructor that copies fields from another column. The copy happens only when the source has
 * Independent == 1; for any other source the new column keeps its defaults.
 */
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

		public NVHLocalColumn(AoLocalColumn nvhLocalColumn)
		{
			// Independent is read with no null check, so a null argument throws here.
			if (nvhLocalColumn.Independent == 1)
			{
				// The axis type is copied only when the source is an NVHLocalColumn; the other
				// fields are read from the source column itself.
				NVHLocalColumn newAxis = nvhLocalColumn as NVHLocalColumn;
				if (newAxis != null)
				{
					axistype = newAxis.axistype;
				}

				Description = nvhLocalColumn.Description;
				// Reference-valued fields are assigned only when the source has them, so otherwise
				// the new column keeps its own defaults.
				if (nvhLocalColumn.ExternalComponent != null)
				{
					ExternalComponent = nvhLocalColumn.ExternalComponent;
				}

				Flags = nvhLocalColumn.Flags;
				if (nvhLocalColumn.GenerationParameters != null)
				{
					GenerationParameters = nvhLocalColumn.GenerationParameters;
				}

				GlobalFlag = nvhLocalColumn.GlobalFlag;
				Independent = nvhLocalColumn.Independent;
				Maximum = nvhLocalColumn.Maximum;
				measQuantityId = nvhLocalColumn.MeasQuantityId;
				if (nvhLocalColumn.MeasurementQuantity != null)
				{
					MeasurementQuantity = nvhLocalColumn.MeasurementQuantity;
				}

				MeasurementQuantityIndex = nvhLocalColumn.MeasurementQuantityIndex;

				Minimum = nvhLocalColumn.Minimum;
				RawDataType = nvhLocalColumn.RawDataType;
				SequenceType = nvhLocalColumn.SequenceType;
			}
		}


		public NVHAxisType AxisType
		{
			get => axistype;
			set => axistype = value;
		}

		public override void SaveToXML(XmlNode node)
		{
			base.SaveToXML(node);
			// AxisType is written on every save; this class has no LoadFromXML override that reads
			// it back.
			Utils.AddChild(node, CommonConstant.AxisType, AxisType);
		}
	}
}
