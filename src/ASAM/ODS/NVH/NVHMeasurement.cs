/*
 * Extends the base measurement with a device, start nanoseconds, trigger indices, a GPS position,
 * a signal map of four string lists, a source file name and per-channel overload data, and saves
 * and loads them as XML. Each list is stored as one element, joined with a separator (a space for
 * trigger indices, "|" for the rest) and split again with ParseListString on load. Optional values
 * are written only when set or non-empty and read only when their element has text, so absent
 * elements keep current values. Rebuild3DRelationOfSubmatrix turns stored axis ids into submatrix
 * references and reorders Submatrices into X, Y, Z triples.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.NVH
{
	public class NVHMeasurement : AoMeasurement
	{
		protected bool gpsEnabled;
		/// <summary>
		/// Written only while gpsEnabled is true; a node without these elements leaves the current
		/// values.
		/// </summary>
		protected double longitude, latitude, altitude;

		/// <summary>
		/// Zero counts as unset, because SaveToXML leaves out the element when nanosecond is 0.
		/// </summary>
		protected uint nanosecond = 0;

		protected List<string> triggerindex = new List<string>();

		/// <summary>
		/// Saving is gated only on sigmap_srcname: when it is empty, the other three lists are not
		/// written even if they hold entries.
		/// </summary>
		protected List<string> sigmap_srcname = new List<string>();
		protected List<string> sigmap_srcpath = new List<string>();
		protected List<string> sigmap_chname = new List<string>();
		protected List<string> sigmap_chcount = new List<string>();

		protected string sourceFileName;

		protected List<bool> channel_overload = new List<bool>();
		protected List<ulong> overload_start_point = new List<ulong>();

		protected NVHTestEquipment device;

		/// <summary>
		/// Each new measurement gets its own NVHTestEquipment; SaveToXML reads device.Id, so Device
		/// must not be null at save time.
		/// </summary>
		public NVHMeasurement()
		{
			Name = "EDM Measurement";
			device = new NVHTestEquipment();
			device.Name = "EDM Test Device";
		}

		public override void SaveToXML(XmlNode node)
		{
			base.SaveToXML(node);
			// Device and Equipments are written on every save; every element after them is
			// optional.
			Utils.AddChild(node, CommonConstant.Device, device.Id);
			Utils.AddChild(node, CommonConstant.Equipments, BuildIDListString(Equipments));
			if (nanosecond != 0)
				Utils.AddChild(node, CommonConstant.StartNanosecond, nanosecond);
			if (triggerindex.Count != 0)
				Utils.AddChild(node, CommonConstant.TriggerIndex, BuildListString(triggerindex, " "));
			// GPSEnabled is written only when true, so a reload of a node without it leaves
			// gpsEnabled unchanged.
			if (gpsEnabled)
			{
				Utils.AddChild(node, CommonConstant.GPSEnabled, gpsEnabled);
				Utils.AddChild(node, CommonConstant.Longitude, longitude);
				Utils.AddChild(node, CommonConstant.Latitude, latitude);
				Utils.AddChild(node, CommonConstant.Altitude, altitude);
			}

			if (sigmap_srcname.Count != 0)
			{
				Utils.AddChild(node, CommonConstant.SigMap_SrcName, BuildListString(sigmap_srcname, "|"));
				Utils.AddChild(node, CommonConstant.SigMap_SrcPath, BuildListString(sigmap_srcpath, "|"));
				Utils.AddChild(node, CommonConstant.SigMap_ChName, BuildListString(sigmap_chname, "|"));
				Utils.AddChild(node, CommonConstant.SigMap_ChCount, BuildListString(sigmap_chcount, "|"));
			}

			// For a null name, ?. gives null > 0, which is false, so a null name and an empty one
			// both skip the element.
			if (sourceFileName?.Length > 0)
			{
				Utils.AddChild(node, CommonConstant.SigMap_SourceFileName, sourceFileName);
			}

			if (channel_overload != null && channel_overload.Count != 0)
			{
				Utils.AddChild(node, CommonConstant.Channel_Overload, BuildListString(channel_overload, "|"));	
			}

			if (overload_start_point != null && overload_start_point.Count != 0)
			{
				Utils.AddChild(node, CommonConstant.Overload_Start_Point, BuildListString(overload_start_point, "|"));
			}
		}

		/// <summary>
		/// Each list element found replaces the whole list rather than adding to it.
		/// </summary>
		public override void LoadFromXML(XmlNode node)
		{
			base.LoadFromXML(node);
			string readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.StartNanosecond, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				// uint.Parse throws on text outside 0 to 4294967295, for example "-1", and the
				// exception stops the fields after it from loading.
				nanosecond = uint.Parse(readStr);
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.TriggerIndex, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				triggerindex = ParseListString<string>(readStr, " ");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.GPSEnabled, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				gpsEnabled = bool.Parse(readStr);
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.Longitude, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				// double.Parse reads the text using the current culture's number format.
				longitude = double.Parse(readStr);
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.Latitude, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				latitude = double.Parse(readStr);
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.Altitude, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				altitude = double.Parse(readStr);
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SigMap_SrcName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				sigmap_srcname = ParseListString<string>(readStr, "|");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SigMap_SrcPath, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				sigmap_srcpath = ParseListString<string>(readStr, "|");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SigMap_ChName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				sigmap_chname = ParseListString<string>(readStr, "|");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SigMap_ChCount, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				sigmap_chcount = ParseListString<string>(readStr, "|");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SigMap_SourceFileName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				sourceFileName = readStr;
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.Channel_Overload, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				channel_overload = ParseListString<bool>(readStr, "|");
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.Overload_Start_Point, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				overload_start_point = ParseListString<ulong>(readStr, "|");
			}
		}
		
		public NVHTestEquipment Device
		{
			// The getters and setters pass the list objects themselves, so edits made through a
			// getter show up in the next save.
			set => device = value;
			get => device;
		}
		public uint NanoSecondElapsed
		{
			set => nanosecond = value;
			get => nanosecond;
		}

		public List<string> TriggerIndex
		{
			set => triggerindex = value;
			get => triggerindex;
		}

		public bool GPSEnabled
		{
			set => gpsEnabled = value;
			get => gpsEnabled;
		}

		public double Longitude
		{
			set => longitude = value;
			get => longitude;
		}

		public double Latitude
		{
			set => latitude = value;
			get => latitude;
		}

		public double Altitude
		{
			set => altitude = value;
			get => altitude;
		}

		public List<string> SigMap_SrcName
		{
			get => sigmap_srcname;
			set => sigmap_srcname = value;
		}

		public List<string> SigMap_SrcPath
		{
			get => sigmap_srcpath;
			set => sigmap_srcpath = value;
		}

		public List<string> SigMap_ChName
		{
			get => sigmap_chname;
			set => sigmap_chname = value;
		}

		public List<string> SigMap_ChCount
        {
			get => sigmap_chcount;
			set => sigmap_chcount = value;
        }

		public string SigMap_SourceFileName
        {
			get => sourceFileName;
			set => sourceFileName = value;
        }

		public List<bool> Channel_Overload
        {
			get => channel_overload;
			set => channel_overload = value;
        }

		public List<ulong> Overload_Start_Point
        {
			get => overload_start_point;
			set => overload_start_point = value;
        }

		/// <summary>
		/// Links each submatrix to the ones its stored x and z axis ids point at, then puts the X, Y,
		/// Z triples first and any other submatrices after them, in their order.
		/// </summary>
		internal void Rebuild3DRelationOfSubmatrix()
		{
			// isRelation becomes true once any stored axis id matches another submatrix's Id; with
			// no match, Submatrices is left as it was.
			bool isRelation = false;
			foreach (AoSubmatrix subMatrix in Submatrices)
			{
				// The as-cast yields null for a non-NVH submatrix, and the member access below
				// would then throw, so every entry must be an NVHSubmatrix.
				NVHSubmatrix nvhSubMatrix = subMatrix as NVHSubmatrix;
				foreach (AoSubmatrix testSubMatrix in Submatrices)
				{
					NVHSubmatrix testNvhSubMatrix = testSubMatrix as NVHSubmatrix;
					// Skipping self-comparison stops a submatrix from linking to itself even if
					// its stored id equals its own Id.
					if (nvhSubMatrix == testNvhSubMatrix)
					{
						continue;
					}

					// Example: if Y stores x_axis_for_y_axis_id 7 and the submatrix with Id 7 is
					// reached, Y.XAXisForYAxis becomes that submatrix.
					if (nvhSubMatrix.x_axis_for_y_axis_id == testNvhSubMatrix.Id)
					{
						isRelation = true;
						nvhSubMatrix.XAXisForYAxis = testNvhSubMatrix;
					}

					if (nvhSubMatrix.z_axis_for_y_axis_id == testNvhSubMatrix.Id)
					{
						isRelation = true;
						nvhSubMatrix.ZAxisForYAxis = testNvhSubMatrix;
					}
				}
			}

			if (isRelation)
			{
				List<NVHSubmatrix> xList = new List<NVHSubmatrix>();
				List<NVHSubmatrix> yList = new List<NVHSubmatrix>();
				List<NVHSubmatrix> zList = new List<NVHSubmatrix>();

				foreach (AoSubmatrix testSubMatrix2 in Submatrices)
				{
					NVHSubmatrix testSubMatrix = testSubMatrix2 as NVHSubmatrix;

					// The order of checks decides the class: a submatrix with YAxisForXAxis set
					// counts as X whatever else it has, and one with only one of the two Y-side
					// links goes into no list.
					if (testSubMatrix.YAxisForXAxis != null) //x轴
					{
						xList.Add(testSubMatrix);
					}
					else if (testSubMatrix.YAxisForZAxis != null) //Z轴
					{
						zList.Add(testSubMatrix);
					}
					else if (testSubMatrix.XAXisForYAxis != null && testSubMatrix.ZAxisForYAxis != null)
					{
						yList.Add(testSubMatrix);
					}
				}

				// Debug.Assert runs only in debug builds; in release, a count mismatch goes
				// unchecked and the triples are built from yList alone.
				Debug.Assert(xList.Count == yList.Count && yList.Count == zList.Count);

				List<AoSubmatrix> newSubMatrixList = new List<AoSubmatrix>();
				// Example: [A, Y, B, C], where Y links X to A and Z to C, becomes [A, Y, C, B].
				foreach (NVHSubmatrix yNvhSubMatrix in yList)
				{
					newSubMatrixList.Add(yNvhSubMatrix.XAXisForYAxis); //X轴
					newSubMatrixList.Add(yNvhSubMatrix); //Y轴
					newSubMatrixList.Add(yNvhSubMatrix.ZAxisForYAxis); //Z轴
				}

				// Submatrices not in any triple follow the triples in their original order.
				foreach (AoSubmatrix restSubMatrix in Submatrices)
				{
					if (!newSubMatrixList.Contains(restSubMatrix))
					{
						newSubMatrixList.Add(restSubMatrix);
					}
				}

				Submatrices.Clear();
				Submatrices = newSubMatrixList;
			}
		}
	}
}
