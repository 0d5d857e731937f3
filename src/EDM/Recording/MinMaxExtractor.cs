/*
 * Builds and stores min/max reductions of a signal so plots can show long recordings with few
 * points. Extracting reads raw frames in segments, reduces each segment to its minimum and maximum
 * in position order, keeps up to two levels in ExtractingResult under keys
 * ReduceFactorCount^level, and SaveMinMaxDatas writes them to an AppData side file and then nulls
 * the values. LoadMinMaxDatas registers which levels exist, and GetExtractResult loads one on
 * demand, either from a block appended to an ODS external file or from that side file. Static
 * helpers build per-signal files, MergeMinMaxDataFiles appends them to a recording file with a
 * trailer, and InternalExtract resamples reduced series.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using ASAM.ODS.ATFXML;
using EDM.RecordingInterface;
using System.Threading.Tasks;
using Common;
using EDM.Utils;
using System.Buffers;


namespace EDM.Recording
{
	/// <summary>
	/// Instances hold one signal's reduction state; the static members hold the shared display
	/// setting and the file build and merge helpers, which work without an instance.
	/// </summary>
	public class MinMaxExtractor : IMinMaxExtractor, IDisposable
	{
		#region Static Field

		/// <summary>
		/// Set by the first assignment to MaxDisplayCount; after that the setter ignores new
		/// values, so the display count stays fixed for the process.
		/// </summary>
		private static volatile bool isMaxDisplayCountInitialized = false;

		/// <summary>
		/// Target point count used when no one has set MaxDisplayCount; extraction adds no level
		/// whose point count is at or below it, and InternalExtract uses it when dispCount is -1.
		/// </summary>
		private static int maxDisplayCount = 4096;

		public static int MaxDisplayCount
		{
			get { return maxDisplayCount; }
			set
			{
				if (!isMaxDisplayCountInitialized)
				{
					maxDisplayCount = value;
					isMaxDisplayCountInitialized = true;
				}
			}
		}

		/// <summary>
		/// Running total of bytes read from min/max files; IncreaseTempMemorySize resets it after
		/// forcing a collection.
		/// </summary>
		private static long MinMaxTempMemorySize { get; set; }

		/// <summary>
		/// Created on each threaded Extracting call; ReportProgress goes through it so the step
		/// event is raised via the worker's ProgressChanged.
		/// </summary>
		private BackgroundWorker bwExtractor;
		/// <summary>
		/// Compares two values of list picked by index. Returns 0 when the indexes match, when the
		/// values are equal, or when value1 exceeds value2 by less than 1e-6; otherwise it returns
		/// the sign of value1 - value2. Example: 2.0000005 against 2.0 gives 0, 2.1 against 2.0
		/// gives 1.
		/// </summary>
		private static CompareIt<double> sortCompare = new CompareIt<double>((index1, index2, list) =>
		{
			if (index1 == index2)
				return 0;

			double value1 = list[index1];
			double value2 = list[index2];

			double DELTA = 1/1000000.000;

			double diffValue = value1 - value2;
			if ( diffValue < DELTA && diffValue > 0 || diffValue==0 )
			{
				return 0;
			}
			else if (diffValue > 0)
				return 1;
			else
				return -1;
			
		});
		/// <summary>
		/// Shared sorter used with sortCompare by the instance overloads of GetMinMaxPointPair and
		/// by GetFirstAndLastMinMaxPointPair.
		/// </summary>
		private static SortUtils<double> sortUtils = new SortUtils<double>();

		#endregion

		#region Member Field

		/// <summary>
		/// Level most recently loaded by GetExtractResult; GetMinMaxDataCopy copies from it, and
		/// TryGetValue overwrites it at the start of each ODS read.
		/// </summary>
		private double[][] minMaxData = null;
		/// <summary>
		/// When true, extraction runs even if LoadMinMaxDatas found stored levels; when false,
		/// found levels end the work at once.
		/// </summary>
		private bool doExtractWork = false;
		/// <summary>
		/// An empty string makes SaveMinMaxDatas write to the AppData side file; any other value is
		/// the full path of the file to write.
		/// </summary>
		private string apiSavePath = "";

		#endregion

		#region Construct

		/// <summary>
		/// Leaves ExtractingResult null; LoadMinMaxDatas creates the dictionary before registering
		/// keys.
		/// </summary>
		public MinMaxExtractor()
		{
		}

		/// <summary>
		/// ReduceFactorCount is the base of the level keys (level n is stored under
		/// ReduceFactorCount^n), MinReducePoints the smallest level worth building, and bThread
		/// chooses whether Extracting runs on a BackgroundWorker.
		/// </summary>
		public MinMaxExtractor(ISignal sourceSignal, int reduceFactorCount, int minReducePoints, bool bThread)
		{
			this.ExtractingSource = sourceSignal;
			this.ReduceFactorCount = reduceFactorCount;
			this.MinReducePoints = minReducePoints;
			this.IsThread = bThread;
			this.Step = ExtractStep.BeforeExtract;
			this.ExtractingResult = new Dictionary<int, double[][]>();
		}

		/// <summary>
		/// Same as the four-argument constructor, plus doWork and savePath, which set doExtractWork
		/// and apiSavePath.
		/// </summary>
		public MinMaxExtractor(ISignal sourceSignal, int reduceFactorCount, int minReducePoints, bool bThread,bool doWork,string savePath)
		{
			this.ExtractingSource = sourceSignal;
			this.ReduceFactorCount = reduceFactorCount;
			this.MinReducePoints = minReducePoints;
			this.IsThread = bThread;
			this.Step = ExtractStep.BeforeExtract;
			this.doExtractWork = doWork;
			this.apiSavePath = savePath;
			this.ExtractingResult = new Dictionary<int, double[][]>();
		}

		#endregion

		#region Public Properties & Internal Properties

		public int ReduceFactorCount { get; internal set; }

		public int MinReducePoints { get; private set; }

		public ISignal ExtractingSource { get; private set; }

		public ExtractStep Step { get; private set; }

		/// <summary>
		/// Maps a level key, for example 512 and 262144 with factor 512, to x and y arrays; a null
		/// value means the level is stored on disk and must be loaded through GetExtractResult.
		/// </summary>
		public Dictionary<int, double[][]> ExtractingResult { get; private set; }

		/// <summary>
		/// Read by Extracting to choose threaded or inline work, and by ReportProgress to choose
		/// how the step event is raised.
		/// </summary>
		internal bool IsThread { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Step-based progress event, raised from ReportProgress either directly or through the
		/// worker's ProgressChanged.
		/// </summary>
		private event ExtractingProgressChangedHandler extractingProcessChanged;
		public event ExtractingProgressChangedHandler ExtractingProgressChanged
		{
			add { extractingProcessChanged += value; }
			remove { extractingProcessChanged -= value; }
		}

		protected virtual void OnExtractingProgressChanged()
		{
			if (extractingProcessChanged != null)
				extractingProcessChanged(this);
		}

		/// <summary>
		/// Per-segment progress event; the sender is a list of the frame index, the frame count and
		/// a formatted status text, and the event args are null.
		/// </summary>
		public event EventHandler ExtractProgressHandler;

		public void ReportExtractProgress(object sender,EventArgs e)
		{
			if (ExtractProgressHandler != null)
				ExtractProgressHandler(sender, e);
		}

		#endregion

		#region External & Internal Extract

		/// <summary>
		/// Returns true at once in both modes; in threaded mode the levels appear later, and
		/// completion is signalled through ExtractingProgressChanged with Step set to
		/// CompleteExtract.
		/// </summary>
		public bool Extracting()
		{
			if (IsThread)
			{
				this.bwExtractor = new BackgroundWorker();
				this.bwExtractor.DoWork += new DoWorkEventHandler(this.OnExtractDoWork);
				this.bwExtractor.ProgressChanged += new ProgressChangedEventHandler(this.OnExtractProgressChanged);
				// Must be set before RunWorkerAsync, because BackgroundWorker.ReportProgress
				// throws when progress reporting is off.
				this.bwExtractor.WorkerReportsProgress = true;
				this.bwExtractor.RunWorkerAsync();
			}
			else
			{
				// Runs on the calling thread with a null sender, so the per-segment
				// ExtractProgressHandler reports below are skipped.
				OnExtractDoWork(null, null);
			}

			return true;
		}

		/// <summary>
		/// Forwards the worker's progress to ExtractingProgressChanged; the percent and user state
		/// are not passed on, so handlers read Step instead.
		/// </summary>
		private void OnExtractProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.OnExtractingProgressChanged();
		}

		/// <summary>
		/// Computes the first level's size from BlockSize, reads the first and last raw points to
		/// pin both ends of every level, then for each level reads frames in segments of 2 *
		/// ReduceFactorCount^(level+1) values and stores one min/max pair per segment. After at
		/// most two levels SaveMinMaxDatas writes the result and Step becomes CompleteExtract. A
		/// failure in one segment is logged and skipped; any other exception, or a null frame, ends
		/// the work without a completion report.
		/// </summary>
		private void OnExtractDoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Stored levels were found: with doExtractWork false the work is already done;
				// with it true the levels are built again.
				if (LoadMinMaxDatas())
				{
					if (!doExtractWork)
					{ 
						ReportProgress(ExtractStep.CompleteExtract, 100);
						return;
					}
				}
				int frameCount = (int)this.ExtractingSource.FrameCount;

				//根据每一帧的值来抽点
				int frameValueCount = (int)this.ExtractingSource.FrameSize;
				// Each reduction level keeps two points (min and max) per 2 * ReduceFactorCount^level
				// raw values. Example: BlockSize 1,000,000 with factor 512 gives 1953 points for
				// the first level.
				long totalReducePoints = (long)this.ExtractingSource.Properties.BlockSize / this.ReduceFactorCount;
				// Counts finished levels; level n is stored under ReduceFactorCount^n.
				int reduceTimes = 0;

				// No level is built, and no completion is reported, when the first level would not
				// exceed MinReducePoints and MaxDisplayCount. Example: BlockSize 1,000,000 and
				// factor 512 give 1953, below the default 4096, so nothing is extracted.
				if (totalReducePoints > this.MinReducePoints && totalReducePoints > MaxDisplayCount)
				{
					double[][] firstData = null;
					// The first point of the first frame becomes slot 0 of every level, so the
					// reduced curve starts where the raw one does.
					firstData = this.ExtractingSource.GetRawFrame(0);
					if (firstData == null)
						return;

					var firstValX = firstData[0][0];
					var firstValY = firstData[1][0];

					firstData = null;
					// The last point of the last frame becomes the final slot of every level.
					firstData = this.ExtractingSource.GetRawFrame(frameCount - 1, frameCount - 1);
					if (firstData == null || firstData[0] == null || firstData[1]==null)
						return;

					var endValX = firstData[0][firstData[0].Length - 1];
					var endValY = firstData[1][firstData[1].Length - 1];

					firstData = null;

					// Same test as above; after the first level it is checked again with the count
					// recomputed at the end of the loop.
					while (totalReducePoints > this.MinReducePoints && totalReducePoints > MaxDisplayCount)
					{
						double[][] datas;

						// Rounds up to an even count so the middle holds whole pairs, then adds
						// two slots for the end points. Example: 19531 becomes 19532 and then
						// 19534, leaving 19532 slots between the first and last point.
						if (totalReducePoints % 2 != 0)
							totalReducePoints++;
						totalReducePoints += 2;
						datas = new double[2][];
						datas[0] = new double[totalReducePoints];
						datas[1] = new double[totalReducePoints];

						datas[0][0] = firstValX;
						datas[1][0] = firstValY;

						datas[0][totalReducePoints - 1] = endValX;
						datas[1][totalReducePoints - 1] = endValY;
						// Slot 0 holds the first point, so pairs are written from slot 1 on.
						int startIndex = 1;

						// 一次分配足够的空间，以免频繁分配减少GC倍数
						int maxSegSize = (int)Math.Pow(this.ReduceFactorCount, reduceTimes + 1) * 2;
						double[][] tempDatas = new double[2][];
						// Pooled arrays can be longer than requested, so they are only read with
						// an explicit size below.
						tempDatas[0] = ArrayPool<double>.Shared.Rent(maxSegSize);
						tempDatas[1] = ArrayPool<double>.Shared.Rent(maxSegSize);

						// Whole frames per segment; zero when one frame holds more values than a
						// segment, which selects the split-frame path below. Example: FrameSize
						// 256 and segment size 1024 give 4 frames per pair.
						int frameValuesToBeProc = maxSegSize / frameValueCount;

						for (int frameIndex = 0; frameIndex < frameCount; frameIndex+=frameValuesToBeProc)
						{
							try
							{
								if (frameValuesToBeProc > 0)
								{
									double[][] minMaxDatas;
									// The last segment may hold fewer frames; its range ends at
									// the last frame.
									if (frameIndex + frameValuesToBeProc - 1 >= frameCount)
									{
										minMaxDatas = GetMinMaxPointPair(this.ExtractingSource.GetRawFrame(frameIndex, frameCount - 1), default);
									}
									else
									{
										minMaxDatas = GetMinMaxPointPair(this.ExtractingSource.GetRawFrame(frameIndex, frameIndex + frameValuesToBeProc - 1), default);
									}

									// A null pair means the frame read gave null or a null axis;
									// the whole extraction then stops without saving.
									if (minMaxDatas == null)
										return;

									// Strictly greater keeps the final slot, which holds the end
									// point, from being overwritten; a pair that does not fit is
									// dropped.
									if (datas[0].Length > (startIndex + minMaxDatas[0].Length))
									{
										System.Array.Copy(minMaxDatas[0], 0, datas[0], startIndex, minMaxDatas[0].Length);
										System.Array.Copy(minMaxDatas[1], 0, datas[1], startIndex, minMaxDatas[1].Length);
										startIndex += minMaxDatas[0].Length;
									}
								}
								else
								{
									// 如果缓存的大小比一个信号值的大小还小，则信号值的数组间隔多个缓存处理，取得的点对
									// 就不能放到一个缓存中
									// The loop header adds frameValuesToBeProc, which is zero
									// here, so this increment is what advances to the next frame;
									// it comes first, so a failure below cannot retry the frame.
									// A one-frame range gives each value its absolute x.
									int readIndex = frameIndex++;
									var originalData = this.ExtractingSource.GetRawFrame(readIndex, readIndex);

									// Only whole segments of the frame are reduced; values after
									// the last full segment give no pair. Example: a 3000-value
									// frame with 1024-value segments gives two pairs.
									var times = originalData[0].Length / maxSegSize;
									for (int pointIndex = 0; pointIndex < times; pointIndex++)
									{
										if (pointIndex * maxSegSize >= originalData[0].Length)
										{
											continue;
										}

										System.Array.Copy(originalData[0], pointIndex * maxSegSize, tempDatas[0], 0,
											maxSegSize);
										System.Array.Copy(originalData[1], pointIndex * maxSegSize, tempDatas[1], 0,
											maxSegSize);
										// The size argument keeps the scan inside the copied
										// segment, since the rented array may be longer than
										// maxSegSize.
										var minMaxDatas = GetMinMaxPointPair(tempDatas, maxSegSize);
										System.Array.Copy(minMaxDatas[0], 0, datas[0], startIndex, minMaxDatas[0].Length);
										System.Array.Copy(minMaxDatas[1], 0, datas[1], startIndex, minMaxDatas[1].Length);
										startIndex += minMaxDatas[0].Length;
									}
								}

								// sender is set only when the worker calls this method, so inline
								// runs report nothing here.
								if (sender != null)
								{
									List<string> reportStr = new List<string>();
									reportStr.Add(frameIndex.ToString());
									reportStr.Add(frameCount.ToString());
									reportStr.Add(RecordingManager.Manager.FormatWithResourceString("ExportForm_MinMaxExtractingFormt", this.ExtractingSource.SignalIndex, this.ExtractingSource.Recording.SignalCount) + " " + this.ExtractingSource.Name + " - " + frameIndex.ToString() + " / " + frameCount.ToString());

									this.ReportExtractProgress(reportStr, null);
								}

							}
							catch (Exception ex)
							{
								// A failing segment is logged and the loop moves on; startIndex
								// does not advance, so the next pair takes its place and unused
								// slots at the end stay zero.
								Utility.Log(ex);
							}
						}

						//方便.NET垃圾回收
						ArrayPool<double>.Shared.Return(tempDatas[0]);
						ArrayPool<double>.Shared.Return(tempDatas[1]);

						// Example with factor 512: level one is stored under 512, level two under
						// 262144.
						reduceTimes++;
						int tempReduceTimes = (int)Math.Pow(this.ReduceFactorCount, reduceTimes);
						this.ExtractingResult[tempReduceTimes] = datas;

						// Stops after the second level, so at most two levels are stored.
						if (reduceTimes > 1)
						{
							break;
						}

						// The next level is counted from the raw values, not from this level's
						// padded count, so it has no slots left over.
						totalReducePoints = (long)this.ExtractingSource.Properties.BlockSize / tempReduceTimes / this.ReduceFactorCount;
						if (totalReducePoints < this.MinReducePoints)
							break;
					}

					// Writes every level and then nulls the values, so a later read must load them
					// again from disk.
					this.SaveMinMaxDatas();

					this.ReportProgress(ExtractStep.CompleteExtract, 100);
				}
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
			finally
			{
			}
		}

		/// <summary>
		/// 源数据基础上对缓存大小进行相加
		/// </summary>
		/// <param name="size"></param>
		private static void IncreaseTempMemorySize(long size)
		{
			// Once the total passes CommonConstant._128MB a full collection is forced and counting
			// starts again from zero.
			MinMaxTempMemorySize += size;
			if (MinMaxTempMemorySize > Common.CommonConstant._128MB)
			{
				GC.Collect();
				MinMaxTempMemorySize = 0;
			}
		}


		/// <summary>
		/// 根据抽取倍数获取抽取后的数据
		/// </summary>
		/// <param name="reduceFactorCount">抽取倍数</param>
		/// <returns></returns>
		public double[][] GetExtractResult(int reduceFactorCount)
		{
			try
			{

				//对于多个minmax的情况进行预先判断
				if (this.ExtractingSource.Recording.RecordingProperty.RecordingType ==
				   RecordingType.ODS_ATF_XML)
				{

					// A missing key, or a key with a null value as registered by LoadMinMaxDatas,
					// leaves minMaxData null and falls through to reading from disk.
					this.ExtractingResult.TryGetValue(reduceFactorCount, out minMaxData);
					if (minMaxData != null)
					{
						// Callers get a copy, so changing it cannot alter the cached level.
						return GetMinMaxDataCopy();
					}

					ODSRecording odsRecording = this.ExtractingSource.Recording as ODSRecording;
					ExternalFileComponent fileComponent = null;

					// With several files the one whose Identifier matches the signal's column URL
					// is used, otherwise the last one, which is the file MergeMinMaxDataFiles
					// appends to.
					int fileCount = odsRecording.ExternalFiles.FileComponents.Count;
					if (fileCount > 1)
					{
						NVHSignal nvhSignal = this.ExtractingSource as NVHSignal;

						foreach (ExternalFileComponent temp in odsRecording.ExternalFiles.FileComponents)
						{
							if (temp.Identifier == nvhSignal.relatedColumn.ExternalComponent.FilenameURL)
							{
								fileComponent = temp;
								break;
							}
						}

						if (fileComponent == null)
						{
							fileComponent = odsRecording.ExternalFiles.FileComponents[fileCount - 1];
						}

					}
					else if (fileCount == 1)
					{
						fileComponent = odsRecording.ExternalFiles.FileComponents[0];
					}
					else
					{
						return null;
					}

					var filePath = Path.Combine(Path.GetDirectoryName(odsRecording.RecordingProperty.RecordingPath),
						fileComponent.FileName);
					if (File.Exists(filePath))
					{
						var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						var reader = new BinaryReader(fileStream);

						//(Max,Min pair:double 2*8+channel:short 2+count:int 4+minmaxLength:long 8) 
						//(verion:long 8)
						//128*8+1024
						var versionBufferLength = 1056;
						if (fileStream.Length > versionBufferLength)
						{
							fileStream.Seek(-versionBufferLength, SeekOrigin.End);

							var versionFlag = reader.ReadInt64();
							if (versionFlag == Common.CommonConstant.MinMaxFlag)
							{
								// The offset is the file length before the merge appended the
								// per-signal blocks, so it points at the first block.
								long dataOffset = reader.ReadInt64(); //记录minmax数据存储起止位置 
								List<long> lenTable = new List<long>(128); /* 长度表为各个项目的存储长度 */

								// The length table follows the flag and offset, 16 bytes into the
								// trailer, at 1040 bytes before the end.
								fileStream.Seek(-1040, SeekOrigin.End); /* 128(long)*8=1024,+ 8(mflag) +8 (versionLength)*/
								for (int i = 0; i < 128; i++)
								{
									lenTable.Add(reader.ReadInt64()); /* 长度表是连续的，不用求停止值*/
								}

								// Each block starts with its signal index; a non-matching block is
								// skipped by its table length minus the 4 bytes just read.
								fileStream.Seek(dataOffset, SeekOrigin.Begin);
								bool found = false;
								int pos = 0;
								while (true)
								{
									int signalIndex = reader.ReadInt32(); /* 对应存储的信号索引编号*/
									if (signalIndex < 0)
										break;
									// After the index a block holds the level count, then per
									// level its key, point count and Dimension arrays of that many
									// doubles.
									if (signalIndex == this.ExtractingSource.Properties.MinMaxIndex)
									{
										int extCount = ReadBoundedCount(reader, 8);
										for (int i = 0; i < extCount; i++)
										{
											int t = reader.ReadInt32();

											int minMaxCount = ReadBoundedCount(reader, 8);
											if (reduceFactorCount == t)
											{
												this.minMaxData = new double[(int) this.ExtractingSource.Dimension][];
												for (int j = 0; j < (int)this.ExtractingSource.Dimension; j++)
												{
													this.minMaxData[j] = new double[minMaxCount];
													Buffer.BlockCopy(reader.ReadBytes(minMaxCount * 8), 0,
														this.minMaxData[j], 0, minMaxCount * 8);
												}

												IncreaseTempMemorySize(minMaxCount * 8);
												
												// yPeak at MinValue and yValley at MaxValue mark
												// unset limits, so the first loaded level supplies
												// them from its y array.
												if (this.ExtractingSource.Properties.yPeak == System.Double.MinValue && this.ExtractingSource.Properties.yValley == System.Double.MaxValue)
												{
													this.UpdateSignalPeakValley(minMaxData[1]);
												}

												found = true;
												break;
											}
											else
											{
												// Skips the other level's arrays, Dimension of them
												// at 8 bytes per point.
												fileStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8,
													SeekOrigin.Current);
											}
										}
										// Stops after the matching block whether or not the wanted
										// key was in it.
										break;
									}
									else
									{
										fileStream.Seek(lenTable[pos] - 4, SeekOrigin.Current);
										pos++;
									}
								}

								// Fallback when no block carried the index: step over MinMaxIndex
								// blocks by their table lengths and read the next block whatever
								// index it stores.
								if (!found)
								{
									fileStream.Seek(dataOffset, SeekOrigin.Begin);
									for (int i = 0; i < this.ExtractingSource.Properties.MinMaxIndex; i++)
									{
										fileStream.Seek(lenTable[i], SeekOrigin.Current);
									}

									// Discards the block's stored signal index.
									reader.ReadInt32();

									int extCount = ReadBoundedCount(reader, 8);
									for (int i = 0; i < extCount; i++)
									{
										int t = reader.ReadInt32();

										int minMaxCount = ReadBoundedCount(reader, 8);
										if (reduceFactorCount == t)
										{
											this.minMaxData = new double[(int) this.ExtractingSource.Dimension][];
											for (int j = 0; j < (int)this.ExtractingSource.Dimension; j++)
											{
												this.minMaxData[j] = new double[minMaxCount];
												Buffer.BlockCopy(reader.ReadBytes(minMaxCount * 8), 0, this.minMaxData[j],
													0, minMaxCount * 8);
											}

											IncreaseTempMemorySize(minMaxCount * 8);

											if (this.ExtractingSource.Properties.yPeak == System.Double.MinValue && this.ExtractingSource.Properties.yValley == System.Double.MaxValue)
											{
												this.UpdateSignalPeakValley(minMaxData[1]);
											}

											break;
										}
										else
										{
											fileStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8,
												SeekOrigin.Current);
										}
									}
								}

								CloseFileHandles(fileStream,reader);

								// Shifts x so the level starts at zero, e.g. x 5.0, 5.5, 6.0
								// becomes 0, 0.5, 1.0; only a shifted level is cached, so an
								// unshifted one is read from the file again on each call.
								if (this.minMaxData != null &&  Math.Abs(this.minMaxData[0][0])>0.000001)
								{
									var firstValx = this.minMaxData[0][0];
									Parallel.For(0, this.minMaxData[0].Length, (i) =>
									{
										this.minMaxData[0][i] -= firstValx;
									});
									this.ExtractingResult[reduceFactorCount] = this.minMaxData;
								}

								// When no level matched, minMaxData is still null, the copy throws
								// and the outer catch returns null.
								return GetMinMaxDataCopy();
							}
							else
							{
								CloseFileHandles(fileStream, reader);

								// Without the trailer flag the levels can only be in the side
								// file.
								return this.PreGetExtractResult(reduceFactorCount);
							}
						}
						else
						{
							CloseFileHandles(fileStream, reader);

							return this.PreGetExtractResult(reduceFactorCount);
						}
					}
					else
					{
						return null;
					}
				}

				return this.PreGetExtractResult(reduceFactorCount);
			}
			catch (Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
				return null;
			}
		}

		/// <summary>
		/// Deep copy of minMaxData, one new array per dimension; minMaxData must not be null.
		/// </summary>
		double[][] GetMinMaxDataCopy()
		{
			double[][] retValue = new double[this.minMaxData.Length][];
			for (int i = 0; i < retValue.Length; i++)
			{
				retValue[i] = new double[this.minMaxData[i].Length];
				Array.Copy(this.minMaxData[i], retValue[i], retValue[i].Length);
			}

			return retValue;
		}

		/// <summary>
		/// Reads the side file written by SaveMinMaxDatas: a level count, then per level its key,
		/// point count and Dimension arrays of doubles. Returns new arrays for the wanted key, or
		/// null when the file or key is absent or a count fails its bounds check.
		/// </summary>
		internal double[][] PreGetExtractResult(int reduceFactorCount)
		{
			var file = new System.IO.FileInfo(this.ExtractingSource.Recording.RecordingProperty.RecordingPath);
			// The side file name is keyed as SaveMinMaxDatas writes it: recording name, file length
			// and signal index.
			var guidPath = file.Name + file.Length.ToString();

			// Example: a recording file rec.bin of 1234 bytes and signal index 3 give
			// rec.bin1234__3.dat, so once the recording's length changes its old file is no longer
			// found.
			var fileName = string.Format("{0}__{1}.dat", guidPath, this.ExtractingSource.SignalIndex);
			var temp = Path.Combine(Utility.AppDataPath, "MinMaxDatas", fileName);

			if (File.Exists(temp))
			{
				FileStream fileStream = new FileStream(temp, FileMode.Open, FileAccess.Read, FileShare.Read);
				BinaryReader reader = new BinaryReader(fileStream);
				try
				{
					// Each level needs at least its 4-byte key and 4-byte count, so 8 bytes per
					// level bound the level count.
					var reduceCount = ReadBoundedCount(reader, 8);

					for (int i = 0; i < reduceCount; i++)
					{
						int t = reader.ReadInt32();

						int minMaxCount = ReadBoundedCount(reader, 8);
						if (reduceFactorCount == t)
						{
							var result = new double[(int) this.ExtractingSource.Dimension][];
							for (int j = 0; j < (int)this.ExtractingSource.Dimension; j++)
							{
								result[j] = new double[minMaxCount];
								Buffer.BlockCopy(reader.ReadBytes(minMaxCount * 8), 0, result[j], 0,
									minMaxCount * 8);
							}

							IncreaseTempMemorySize(minMaxCount*8);

							if (this.ExtractingSource.Properties.yPeak == System.Double.MinValue && this.ExtractingSource.Properties.yValley == System.Double.MaxValue)
							{
								this.UpdateSignalPeakValley(result[1]);
							}

							return result;
						}
						else
						{
							// Skips this level's arrays: Dimension arrays of minMaxCount doubles.
							reader.BaseStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8,
								SeekOrigin.Current);
							continue;
						}
					}

					return null;
				}
				catch (System.Exception ex)
				{
					EDM.Utils.Utility.Log(ex);
					return null;
				}
				finally
				{
					if (fileStream !=null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
				}
			}
			else
			{ 
				return null;
			}
		}

		/// <summary>
		/// Sets Step before raising so handlers see the new step. In threaded mode the event goes
		/// through the worker, whose ProgressChanged runs on the context captured when it started;
		/// otherwise it is raised on the calling thread.
		/// </summary>
		private void ReportProgress(ExtractStep extractStep,int percent)
		{
			//计算抽取的进度而不是进度条
			this.Step = extractStep;

			// && binds tighter than ||, so the worker is used whenever IsThread is set, or when a
			// worker exists and is busy.
			if (this.IsThread  ||                
			    this.bwExtractor != null && this.bwExtractor.IsBusy)
			{
				this.bwExtractor.ReportProgress(percent, this.Step);
			}
			else
			{
				this.OnExtractingProgressChanged();
			}
		}

		/// <summary>
		/// 保存CH抽取后的数据
		/// </summary>
		private void SaveMinMaxDatas()
		{
			var file = new System.IO.FileInfo(this.ExtractingSource.Recording.RecordingProperty.RecordingPath);
			var guidPath = file.Name + file.Length.ToString();

			var fileName = "";
			var dataPath = "";
			var savePath = "";
			if (apiSavePath!="")
			{
				dataPath = Path.GetDirectoryName(apiSavePath);
				savePath = apiSavePath;
			}
			else
			{
				fileName = string.Format("{0}__{1}.dat", guidPath, this.ExtractingSource.SignalIndex);
				dataPath = Path.Combine(Utility.AppDataPath, "MinMaxDatas");
				savePath = Path.Combine(dataPath, fileName);
			}

			if (!Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}

			if (File.Exists(savePath))
			{
				File.Delete(savePath);
			}
			FileStream stream = File.Create(savePath);
			BinaryWriter writer = new BinaryWriter(stream);
			try
			{
				writer.Write(this.ExtractingResult.Count);			/* 写入抽取倍数个数 */
																
				foreach (var key in this.ExtractingResult.Keys)		/* 迭代抽取倍数 */
				{
					writer.Write(key);								/* 写入抽取倍数 */
					var val = this.ExtractingResult[key];
					// A null level is written as its key alone, with no count or points.
					if (val == null)
						continue;
					writer.Write(val[0].Length);					/* 写入抽取数据量（整个key倍数下抽取的数据长度）*/
					foreach (var vals in val)						/* 写入抽取点数据 */
					{
						foreach (var vvals in vals)
						{
							writer.Write(vvals);
						}
					}
					writer.Flush();
				}

				// Keys are copied to a list first so the dictionary is not changed while its own
				// key collection is enumerated.
				List<int> lists = new List<int>(ExtractingResult.Keys);

				foreach (var list in lists)
				{
					ExtractingResult[list] = null;
				}
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null; //方便垃圾收集
				}
			}
		}

		/// <summary>
		/// 加载抽取好的CH
		/// </summary>
		/// <returns>抽取好的数据</returns>
		internal bool LoadMinMaxDatas()
		{
			var recording = ExtractingSource.Recording;
			if (recording == null)
				return false;

			if (this.ExtractingResult == null)
				this.ExtractingResult = new Dictionary<int, double[][]>();

			if(recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML &&
				this.ExtractingSource.Type == SignalType.Time)
			{
				var odsRecording = recording as ODSRecording;
				ExternalFileComponent fileComponent = null;

				int fileCount = odsRecording.ExternalFiles.FileComponents.Count;
				if (fileCount > 1)
				{
					string equipUrl = string.Empty;
					// 3D signals take the URL from the first local column of their y submatrix;
					// other signals take it from their related column.
					if (this.ExtractingSource is NVH3DSignal)
					{
						equipUrl = (ExtractingSource as NVH3DSignal).submatrix_y.LocalColumns[0].ExternalComponent.FilenameURL;
					}
					else
					{
						equipUrl = (ExtractingSource as NVHSignal).relatedColumn.ExternalComponent.FilenameURL;
					}

					foreach (ExternalFileComponent temp in odsRecording.ExternalFiles.FileComponents)
					{
						if (temp.Identifier == equipUrl)
						{
							fileComponent = temp;
							break;
						}
					}

					if (fileComponent == null)
					{
						// With no matching Identifier the first component is used.
						fileComponent = odsRecording.ExternalFiles.FileComponents[0];
					}

				}
				else if(fileCount>0)
				{
					fileComponent =odsRecording.ExternalFiles.FileComponents[0];
				}
				else
				{ 
					return PreLoadMinMaxDatas();
				}
				

				var filePath = Path.Combine(Path.GetDirectoryName(recording.RecordingProperty.RecordingPath),fileComponent.FileName);
				if (File.Exists(filePath))
				{
					var fileStream = new FileStream(filePath,FileMode.Open,FileAccess.Read,FileShare.Read);
					var reader = new BinaryReader(fileStream);

					//(Max,Min pair:double 2*8+channel:short 2+count:int 4+minmaxLength:long 8) 
					//(verion:long 8)
					//128*8+1024
					var versionBufferLength = 1056;
					if (fileStream.Length > versionBufferLength)
					{
						fileStream.Seek(-versionBufferLength, SeekOrigin.End);

						var versionFlag = reader.ReadInt64();
						if (versionFlag == CommonConstant.MinMaxFlag)
						{
							long dataOffset = reader.ReadInt64();			/* 记录minmax数据存储起止位置 */
							List<long> lenTable = new List<long>();         /* 长度表为各个项目的存储长度 */

							fileStream.Seek(-1040, SeekOrigin.End);			/* 128(long)*8=1024,+ 8(mflag) +8 (versionLength)*/
							for (int i = 0; i < 128; i++)
							{
								lenTable.Add(reader.ReadInt64());           /* 长度表是连续的，不用求停止值*/
							}

							fileStream.Seek(dataOffset, SeekOrigin.Begin);
							bool found = false;
							int pos = 0;
							while (fileStream.Position < fileStream.Length)
							{
								int signalIndex = reader.ReadInt32();       /* 对应存储的信号索引编号*/
								if (signalIndex < 0)
									break;
								if (signalIndex == this.ExtractingSource.Properties.MinMaxIndex)
								{
									// Only the level keys are read; each level's point count and
									// data are skipped. Each key is stored with a null value so the
									// data is loaded lazily by GetExtractResult.
									int extCount = ReadBoundedCount(reader, 4);
									for (int i = 0; i < extCount; i++)
									{
										int t = reader.ReadInt32();
										this.ExtractingResult[t] = null;
										int minMaxCount = ReadBoundedCount(reader, 8);
										fileStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8, SeekOrigin.Current);
									}
									found = true;
									break;
								}
								else
								{
									fileStream.Seek(lenTable[pos] - 4, SeekOrigin.Current);
									pos++;
								}
							}

							// Same fallback as in GetExtractResult: skip MinMaxIndex blocks by
							// table length and read the next one.
							if (!found)
							{
								fileStream.Seek(dataOffset, SeekOrigin.Begin);
								for (int i = 0; i < this.ExtractingSource.Properties.MinMaxIndex; i++)
								{
									fileStream.Seek(lenTable[i], SeekOrigin.Current);
								}
								reader.ReadInt32();

								int extCount = ReadBoundedCount(reader, 4);
								for (int i = 0; i < extCount; i++)
								{
									int t = reader.ReadInt32();
									this.ExtractingResult[t] = null;
									int minMaxCount = ReadBoundedCount(reader, 8);
									fileStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8, SeekOrigin.Current);
								}
							}

							CloseFileHandles(fileStream,reader);
							
							return true;
						}
						else
						{
							CloseFileHandles(fileStream, reader);

							return this.PreLoadMinMaxDatas();										
						}
					}
					else
					{
						CloseFileHandles(fileStream, reader);

						return this.PreLoadMinMaxDatas();
					}
				}
				else
				{
					return this.PreLoadMinMaxDatas();
				}
			}
			else
			{
				return this.PreLoadMinMaxDatas();
			}
		}

		/// <summary>
		/// 释放相关的资源
		/// </summary>
		/// <param name="fs"></param>
		/// <param name="br"></param>
		private static void CloseFileHandles(FileStream fs,BinaryReader br)
		{
			if (fs != null)
			{
				fs.Close();
				fs.Dispose();
				fs = null;
			}

			if (br != null)
			{
				br.Close();
				br = null;
			}
		}

		/// <summary>
		/// 读取一个计数值，并确认其不超过流中剩余的数据量
		/// </summary>
		private static int ReadBoundedCount(BinaryReader reader, int itemSize)
		{
			int count = reader.ReadInt32();
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			if (count < 0 || count > remaining / itemSize || count > int.MaxValue / itemSize)
				throw new InvalidDataException("Invalid min/max data length.");
			return count;
		}

		/// <summary>
		/// Reads the side file's level keys into ExtractingResult with null values and returns
		/// true; returns false when the file is absent or malformed. Keys read before a failure
		/// stay registered.
		/// </summary>
		private bool PreLoadMinMaxDatas()
		{
			var file = new System.IO.FileInfo(this.ExtractingSource.Recording.RecordingProperty.RecordingPath);
			var guidPath = file.Name + file.Length.ToString();
			var fileName = string.Format("{0}__{1}.dat", guidPath, this.ExtractingSource.SignalIndex);
			var temp = Path.Combine(Utility.AppDataPath, "MinMaxDatas", fileName);

			if (File.Exists(temp))
			{
				FileStream fileStream = new FileStream(temp, FileMode.Open, FileAccess.Read, FileShare.Read);
				BinaryReader reader = new BinaryReader(fileStream);
				try
				{
					// Each key occupies at least 4 bytes, which bounds the count. The point count
					// and data after each key are skipped.
					var reduceCount = ReadBoundedCount(reader, 4);
					for (int i = 0; i < reduceCount; i++)
					{
						var tKey = reader.ReadInt32();
						this.ExtractingResult[tKey] = null;
						int minMaxCount = ReadBoundedCount(reader, 8);
						reader.BaseStream.Seek(minMaxCount * (int) (this.ExtractingSource.Dimension) * 8, SeekOrigin.Current);
					}
					return true;
				}
				catch (System.Exception ex)
				{
					EDM.Utils.Utility.Log(ex);
					return false;
				}
				finally
				{
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
						fileStream = null;
					}
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Widens the signal's stored peak and valley with the values of segment; starting from the
		/// unset MinValue and MaxValue this gives the segment's own maximum and minimum.
		/// </summary>
		private void UpdateSignalPeakValley(double[] segment)
		{
			double segPeak = this.ExtractingSource.Properties.yPeak;
			double segValley = this.ExtractingSource.Properties.yValley;
			foreach (double val in segment)
			{
				if (val > segPeak)
				{
					segPeak = val;
				}

				if (val < segValley)
				{
					segValley = val;
				}
			}

			this.ExtractingSource.Properties.yPeak = segPeak;
			this.ExtractingSource.Properties.yValley = segValley;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// 从一组信号点对数据中获取最大点对和最小点对
		/// </summary>
		/// <param name="orignalDataFlow">信号的二维数据集</param>
		/// <param name="dataIndex1"></param>
		/// <param name="dataIndex2"></param>
		/// <returns>获取的值分别为原始数据集中，最大，最小值的x1和x2坐标及y1和y2的坐标</returns>
		public double[][] GetMinMaxPointPair(double[][] orignalDataFlow, out int dataIndex1, out int dataIndex2)
		{
			int count = orignalDataFlow[0].Length;
			int minMaxCount = 2;
			dataIndex1 = -1;
			dataIndex2 = -1;
			double[] calSource = new double[count];
			double[][] retValue = new double[2][];
			retValue[0] = new double[minMaxCount];
			retValue[1] = new double[minMaxCount];
			long position = 0;
			{
				System.Array.Copy(orignalDataFlow[1], position, calSource, 0, count);
				sortUtils.Sort(calSource, MinMaxExtractor.sortCompare);

				double minVal = calSource[0];
				double maxVal = calSource[calSource.Length-1];           
                
				int minIndex = Array.IndexOf(orignalDataFlow[1], minVal, (int) position, count);
				int maxIndex = Array.IndexOf(orignalDataFlow[1], maxVal, (int) position, count);
					
				bool changed = minIndex > maxIndex;

				retValue[1][0] = changed?maxVal:minVal;
				retValue[1][1] = changed ? minVal : maxVal;

				retValue[0][0] = changed ? orignalDataFlow[0][maxIndex] : orignalDataFlow[0][minIndex];
				retValue[0][1] = changed ? orignalDataFlow[0][minIndex] : orignalDataFlow[0][maxIndex];
				dataIndex1 = changed ? maxIndex : minIndex;
				dataIndex2 = changed ? minIndex : maxIndex;
			}
			return retValue;
		}

		/// <summary>
		/// Same as the out overload, but indexInfo maps each local position to an outer index; on
		/// return it is replaced by a new two-element array with the mapped indexes of the pair in
		/// position order.
		/// </summary>
		public double[][] GetMinMaxPointPair(double[][] orignalDataFlow, ref int[] indexInfo)
		{
			int count = orignalDataFlow[0].Length;
			int minMaxCount = 2;
			double[] calSource = new double[count];
			double[][] retValue = new double[2][];
			int[] dataIndex = new int[2];
			retValue[0] = new double[minMaxCount];
			retValue[1] = new double[minMaxCount];
			long position = 0;
			{
				System.Array.Copy(orignalDataFlow[1], position, calSource, 0, count);
				sortUtils.Sort(calSource, MinMaxExtractor.sortCompare);

				double minVal = calSource[0];
				double maxVal = calSource[calSource.Length - 1];
				
				int minIndex = Array.IndexOf(orignalDataFlow[1], minVal, (int) position, count);
				int maxIndex = Array.IndexOf(orignalDataFlow[1], maxVal, (int) position, count);

				bool changed = minIndex > maxIndex;
				retValue[1][0] = changed ? maxVal : minVal;
				retValue[1][1] = changed ? minVal : maxVal;

				retValue[0][0] = changed
					? orignalDataFlow[0][maxIndex]
					: orignalDataFlow[0][minIndex];

				retValue[0][1] = changed
					? orignalDataFlow[0][minIndex]
					: orignalDataFlow[0][maxIndex];

				dataIndex[0] = changed ? indexInfo[maxIndex] : indexInfo[minIndex];
				dataIndex[1] = changed ? indexInfo[minIndex] : indexInfo[maxIndex];
			}

			indexInfo = dataIndex;
			return retValue;
		}

		/// <summary>
		/// 获取某段信号的最大值和最小值，将最大值和最小值的座标数据同时返回
		/// </summary>
		/// <param name="orignalDataFlow">信号的二维数据集</param>
		/// <returns>最大值和最小值首末位置的座标数据</returns>
		private double[][] GetFirstAndLastMinMaxPointPair(double[][] orignalDataFlow)
		{
			long position = 0;
			int count = orignalDataFlow[0].Length;
			double[] calSource = new double[count];
			System.Array.Copy(orignalDataFlow[1], position, calSource, 0, count);
			sortUtils.Sort(calSource, MinMaxExtractor.sortCompare);

			double minVal = calSource[0];
			double maxVal = calSource[calSource.Length - 1];

			int minIndex1 = Array.IndexOf(orignalDataFlow[1], minVal, (int) position, count);
			// LastIndexOf scans the whole array, which here is the segment itself.
			int minIndex2 = Array.LastIndexOf(orignalDataFlow[1], minVal);

			int maxIndex1 = Array.IndexOf(orignalDataFlow[1], maxVal, (int) position, count);
			int maxIndex2 = Array.LastIndexOf(orignalDataFlow[1], maxVal);

			int[] indexes = new int[] {minIndex1, minIndex2, maxIndex1, maxIndex2};
			
			Array.Sort(indexes);

			int tSize = 4;
			double[][] tRets = new double[2][];
			tRets[0] = new double[tSize];
			tRets[1] = new double[tSize];
			for (int i = 0; i < indexes.Length; i++)
			{
				tRets[1][i] = orignalDataFlow[1][indexes[i]];
				tRets[0][i] = orignalDataFlow[0][indexes[i]];
			}

			return tRets;
		}

		#endregion

		/// <summary>
		/// 使用分段抽取方法、考虑到在客户端抽取时数据的访问空间分配尽可能少
		/// </summary>
		/// <param name="retValues">初始数据集合</param>
		/// <param name="dispCount">抽取后的数据量</param>
		/// <returns></returns>
		public T[][] InternalExtractEx<T>(T[][] retValues, int dispCount= -1)
		{
			var temp = retValues as double[][];
			if (temp != null)
			{
				int actDisCount = (dispCount == -1) ? MaxDisplayCount : dispCount;

				int count = temp[0].Length;
				int size = count / actDisCount;

				if (size <= 1)
				{
					return retValues;
				}

				var tempRetByte = new double[2][];
				tempRetByte[0] = new double[size];
				tempRetByte[1] = new double[size];

				var retByte = new double[2][];                

				// Each group gives four points: the first and last of its minimum and maximum.
				int tempCount = (count * 4) / size;
				retByte[0] = new double[tempCount];
				retByte[1] = new double[tempCount];

				// Counts points written; the output is trimmed to it below because tempCount can
				// exceed what the full groups produce.
				int cacheSize = 0;
				for (int i = 0; i < count; i += size)
				{
					if (i + size > count)
					{
						break;
					}

					System.Array.Copy(retValues[0], i, tempRetByte[0], 0, size);
					System.Array.Copy(retValues[1], i, tempRetByte[1], 0, size);
					double[][] minMaxResultData = GetFirstAndLastMinMaxPointPair(tempRetByte);

					System.Array.Copy(minMaxResultData[0], 0, retByte[0], cacheSize, 4);
					System.Array.Copy(minMaxResultData[1], 0, retByte[1], cacheSize, 4);
					cacheSize += 4;
				}

				var byte1 = new double[2][];
				byte1[0] = new double[cacheSize];
				byte1[1] = new double[cacheSize];

				System.Array.Copy(retByte[0], 0, byte1[0], 0, cacheSize);
				System.Array.Copy(retByte[1], 0, byte1[1], 0, cacheSize);

				// 10 << 20 is 10,485,760 elements; dropping a buffer longer than that forces a
				// full collection.
				var needGc = retByte[0].Length > 10 << 20;
				retByte = null;
				if (needGc) GC.Collect();

				needGc = retValues[0].Length > 10 << 20;
				retValues = null;
				if (needGc) GC.Collect();

				return byte1 as T[][];
			}
			else
			{
				return null;
			}
		}



		/// <summary>
		/// MaxMin result re-sampling
		/// </summary>
		/// <param name="retValues">MaxMin data</param>
		/// <param name="dispCount">换算数量</param>
		/// <returns></returns>
		public T[][] InternalExtract<T>(T[][] retValues, int dispCount = -1)
		{
			var temp = retValues as double[][];
			if (temp != null)
			{
				// The end points are kept aside because the groups may not include them.
				var lastX = temp[0][temp[0].Length - 1];
				var lastY = temp[1][temp[1].Length - 1];
				var firstX =temp[0][0];
				var firstY =temp[1][0];

				int actDisCount = (dispCount == -1) ? MaxDisplayCount : dispCount;

				int count = temp[0].Length;
				int size = count * 2 / actDisCount;

				if (size <= 1)
				{
					return retValues;
				}

				var tempRetByte = new double[2][];
				tempRetByte[0] = new double[size];
				tempRetByte[1] = new double[size];

				var retByte = new double[2][];

				int tempCount = (count * 2) / size;
				retByte[0] = new double[tempCount];
				retByte[1] = new double[tempCount];

				int cacheSize = 0;
				for (int i = 0; i < count; i += size)
				{
					if (i + size > count)
					{
						break;
					}

					System.Array.Copy(retValues[0], i, tempRetByte[0], 0, size);
					System.Array.Copy(retValues[1], i, tempRetByte[1], 0, size);
					double[][] minMaxResultData = GetMinMaxPointPair(tempRetByte);

					System.Array.Copy(minMaxResultData[0], 0, retByte[0], cacheSize, 2);
					System.Array.Copy(minMaxResultData[1], 0, retByte[1], cacheSize, 2);
					cacheSize += 2;
				}

				var seekValue = retByte[0][0];

				// Exact comparison: when the first pair already starts at the raw first x, no
				// extra point is needed.
				bool isFirstStart = seekValue == firstX;
				var seekValue1 = retByte[0][cacheSize - 1];
				bool isLastStart = seekValue1 == lastX;

				int retArrayLength = 0;
				int tKey = 0;
				// tKey is where the pairs start in the result, 1 when the first point is prepended
				// and 0 otherwise; retArrayLength adds one slot for each missing end.
				if (!isFirstStart && !isLastStart)
				{
					retArrayLength = cacheSize + 2;
					tKey = 1;
				}
				else if (!isLastStart)
				{
					retArrayLength = cacheSize + 1;
				}
				else if (!isFirstStart)
				{
					retArrayLength = cacheSize + 1;
					tKey = 1;
				}
				else
				{
					retArrayLength = cacheSize;				
				}

				var byte1 = new double[2][];
				byte1[0] = new double[retArrayLength];
				byte1[1] = new double[retArrayLength];

				if (!isFirstStart && !isLastStart)
				{
					byte1[0][0] = firstX;
					byte1[1][0] = firstY;
					byte1[0][retArrayLength-1] = lastX;
					byte1[1][retArrayLength-1] = lastY;
				}
				else if(!isLastStart)
				{
					byte1[0][retArrayLength-1] = lastX;
					byte1[1][retArrayLength-1] = lastY;		
				}
				else if (!isFirstStart)
				{
					byte1[0][0] = firstX;
					byte1[1][0] = firstY;
				}

				System.Array.Copy(retByte[0], 0, byte1[0], tKey, cacheSize);
				System.Array.Copy(retByte[1], 0, byte1[1], tKey, cacheSize);

				var needGc = retByte[0].Length > 10 << 20;
				retByte = null;
				if (needGc) GC.Collect();

				needGc = retValues[0].Length > 10 << 20;
				retValues = null;
				if (needGc) GC.Collect();				

				return byte1 as T[][];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 更新缓存索引文件
		/// </summary>
		/// <param name="callGuid"></param>
		/// <param name="odsRecording"></param>
		public static void MergeMinMaxDataFiles(string callGuid, ODSRecording odsRecording)
		{
			ExternalFileComponent fc = odsRecording.ExternalFiles.FileComponents[odsRecording.ExternalFiles.FileComponents.Count - 1];
			// Called before the file is opened for writing below.
			fc.CloseFileHandles();
			var file = new System.IO.FileInfo(Path.Combine(Path.GetDirectoryName(odsRecording.RecordingProperty.RecordingPath), fc.FileName));
			// The length before appending becomes the data offset the readers seek to.
			var orgLen=file.Length;
			

			var dataPath = Path.Combine(Utility.AppDataPath, "MinMaxDatas", callGuid);
			if (!Directory.Exists(dataPath))
			{
				//没有抽取不用操作
				return;
			}

			var t = new List<MinMaxFilePair>();
			var files = Directory.GetFiles(dataPath, "*.dat");

			foreach (var f in files)
			{
				var fk = Path.GetFileNameWithoutExtension(f);

				int tKey;
				if (Int32.TryParse(fk, out tKey))
				{
					var pair = new MinMaxFilePair(tKey,f);
					t.Add(pair);
				}
			}

			t.Sort();

			var stream = file.OpenWrite();
			var writer = new BinaryWriter(stream);
			// OpenWrite keeps the existing contents; seeking to the end places the blocks after
			// the original data.
			writer.Seek(0, SeekOrigin.End);
			try
			{
				List<long> lenTable = new List<long>();
				byte[] buffer = ArrayPool<byte>.Shared.Rent(0x2000);
				int copySize = 0;
				foreach (var pair in t)
				{
					FileStream fs=new FileStream(pair.fileName,FileMode.Open,FileAccess.Read);
					BinaryReader reader = new BinaryReader(fs);
					try
					{
						while (true)
						{
							copySize = reader.Read(buffer, 0, 0x2000);
							if (copySize > 0)
							{
								writer.Write(buffer, 0, copySize);
							}
							else
							{
								break;
							}
						}
						writer.Flush();
						// The table entry is the whole source file length, including its leading
						// signal index, which the readers' skip of length minus 4 relies on.
						lenTable.Add(fs.Length);
					}
					catch
					{
						break;
					}
					finally
					{
						if (reader != null)
						{
							reader.Close();
						}

						if (fs != null)
						{
							fs.Close();
							fs.Dispose();
						}

						Utility.DeleteFileEx(pair.fileName);
					}
				}
				ArrayPool<byte>.Shared.Return(buffer);
				t.Clear();
				t = null;
				Utility.DeleteDirectoryEx(dataPath);
				writer.Write(CommonConstant.MinMaxFlag);
				writer.Write(orgLen);

				for (int i = 0; i < lenTable.Count; i++)
				{
					writer.Write(lenTable[i]);
				}

				long unusedEntry = 0;
				for (int i = lenTable.Count; i < 128; i++)
				{
					writer.Write(unusedEntry);
				}
				// Four 32-bit version fields, 16 bytes, end the trailer and bring it to 1056
				// bytes.
				writer.Write(Utility.AppVersion.Major);
				writer.Write(Utility.AppVersion.Minor);
				writer.Write((int)Utility.AppVersion.MajorRevision);
				writer.Write((int)Utility.AppVersion.MinorRevision);

				writer.Flush();
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
			finally
			{  
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null;
				}
			}
		}


		/// <summary>
		/// 更新缓存索引文件
		/// </summary>
		/// <param name="callGuid"></param>
		/// <param name="fileName"></param>
		public static void MergeMinMaxDataFiles(string callGuid, string fileName)
		{
			var file = new System.IO.FileInfo(fileName);
			var orgLen = file.Length;


			var dataPath = Path.Combine(Utility.AppDataPath, "MinMaxDatas", callGuid);
			if (!Directory.Exists(dataPath))
			{
				//没有抽取不用操作
				return;
			}

			var t = new List<MinMaxFilePair>();
			var files = Directory.GetFiles(dataPath, "*.dat");

			foreach (var f in files)
			{
				var fk = Path.GetFileNameWithoutExtension(f);

				int tKey;
				if (Int32.TryParse(fk, out tKey))
				{
					var pair = new MinMaxFilePair(tKey, f);
					t.Add(pair);
				}
			}

			t.Sort();

			var stream = file.OpenWrite();
			var writer = new BinaryWriter(stream);
			writer.Seek(0, SeekOrigin.End);
			try
			{
				List<long> lenTable = new List<long>();
				byte[] buffer = ArrayPool<byte>.Shared.Rent(0x2000);
				int copySize = 0;
				foreach (var pair in t)
				{
					FileStream fs = new FileStream(pair.fileName, FileMode.Open, FileAccess.Read);
					BinaryReader reader = new BinaryReader(fs);
					try
					{
						while (true)
						{
							copySize = reader.Read(buffer, 0, 0x2000);
							if (copySize > 0)
							{
								writer.Write(buffer, 0, copySize);
							}
							else
							{
								break;
							}
						}
						writer.Flush();
						lenTable.Add(fs.Length);
					}
					catch
					{
						break;
					}
					finally
					{
						if (reader != null)
						{
							reader.Close();
						}

						if (fs != null)
						{
							fs.Close();
							fs.Dispose();
						}

						Utility.DeleteFileEx(pair.fileName);
					}
				}
				ArrayPool<byte>.Shared.Return(buffer);
				t.Clear();
				t = null;
				Utility.DeleteDirectoryEx(dataPath);
				writer.Write(CommonConstant.MinMaxFlag);
				writer.Write(orgLen);

				for (int i = 0; i < lenTable.Count; i++)
				{
					writer.Write(lenTable[i]);
				}

				long unusedEntry = 0;
				for (int i = lenTable.Count; i < 128; i++)
				{
					writer.Write(unusedEntry);
				}
				writer.Write(Utility.AppVersion.Major);
				writer.Write(Utility.AppVersion.Minor);
				writer.Write((int)Utility.AppVersion.MajorRevision);
				writer.Write((int)Utility.AppVersion.MinorRevision);

				writer.Flush();
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Builds up to two levels from a cache holding one min/max pair per frame and writes them
		/// with SaveExtractResult to the call's folder as signalIndex.dat. The factor is fixed at
		/// 512 and the first point's x at 0; fy, ly and lx give the other end values. Each segment
		/// covers 1024 values, that is 1024 / frameSize frames, whose cached pairs GetBufferByFrame
		/// merges into one pair.
		/// </summary>
		public static void SaveMinMaxDataInSeperateFile(Dictionary<long, MinMaxDataPair> minMaxCache, string guid,
			int signalIndex,int frameSize,double fy, double ly,double lx)
		{
			try
			{
				int frameCount = minMaxCache.Count;
				int reduceTimes = 0;
				// Example: 1000 frames of 4096 values give 4,096,000 values and a first level of
				// 8000 points, above 512 and the default 4096, so that level is built.
				long totalReducePoints = frameCount*frameSize;
				long tempPointsToReduce = totalReducePoints/512;

				double firstValx = 0;        //起始点X值
				double firstValy = fy;        //起始点Y值

				double endValX = lx;        //终止点X值
				double endValY = ly;        //终止点Y值                

				//一次分配足够的空间，以免频繁分配减少GC倍数
				double[][] data;

				double[][] cached;
				Dictionary<int, double[][]> temp = new Dictionary<int, double[][]>();

				while (tempPointsToReduce > 512 && tempPointsToReduce > MaxDisplayCount)
				{
					if (tempPointsToReduce%2 != 0)
						tempPointsToReduce++;
	
					tempPointsToReduce += 2;

					data = new double[2][];
					data[0] = new double[tempPointsToReduce];
					data[1] = new double[tempPointsToReduce];

					data[0][0] = firstValx;
					data[1][0] = firstValy;

					data[0][tempPointsToReduce - 1] = endValX;
					data[1][tempPointsToReduce - 1] = endValY;

					int startIndex = 1;

					int maxSegSize = 1024;
					cached= new double[2][];
					cached[0] = new double[maxSegSize];
					cached[1] = new double[maxSegSize];
					// Zero when a frame is larger than a segment; each pass then takes one frame
					// and the extra increment below advances it.
					int frameValuesToBeProc = maxSegSize/frameSize;

					double[][] mm;
					for (int frameIndex = 0; frameIndex < frameCount; frameIndex+=frameValuesToBeProc)
					{

						// With zero frames per segment the range is a single frame, whose cached
						// pair is used as is.
						if (GetBufferByFrame(minMaxCache, frameIndex, frameValuesToBeProc > 0 ? frameIndex + frameValuesToBeProc - 1 : frameIndex, out mm))
						{

							int segSize = mm[0].Length;          //一个值域对应的数据值
							
							if (segSize > 0)
							{
								System.Array.Copy(mm[0], 0, data[0], startIndex, segSize);
								System.Array.Copy(mm[1], 0, data[1], startIndex, segSize);
								

								startIndex += segSize;
							}
						}

						if (frameValuesToBeProc == 0)
						{
							frameIndex++;
						}
					}

					reduceTimes++;

					// Keys are 512 and 262144, the same scheme Extracting uses with a factor of
					// 512.
					int globalReduceTimes = (int)Math.Pow(512, reduceTimes);
					temp[globalReduceTimes] = data;

					if (reduceTimes > 1)
					{
						break;
					}

					// The next level divides this level's padded count by 512. Example: 8002
					// becomes 15, below 512, so only one level is built.
					tempPointsToReduce /= 512;
					if (tempPointsToReduce < 512)
						break;
				}

				SaveExtractResult(temp, guid, signalIndex);
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
		}

		/// <summary>
		/// Writes one per-signal file in the layout of a merged block: signal index, level count,
		/// then per level its key, point count and both arrays. An existing file is replaced, and
		/// the dictionary is cleared after writing.
		/// </summary>
		public static void SaveExtractResult(Dictionary<int, double[][]> extractResult, string guid,int signalIndex)
		{
			var fileName = signalIndex + ".dat";
			var dataPath = Path.Combine(Utility.AppDataPath, "MinMaxDatas", guid);
			var savePath = Path.Combine(dataPath, fileName);

			if (!Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}

			if (File.Exists(savePath))
			{
				Utility.DeleteFileEx(savePath);
			}
			FileStream stream = File.Create(savePath);
			BinaryWriter writer = new BinaryWriter(stream);
			try
			{
				// This leading index is what the merged-block readers compare with MinMaxIndex and
				// why their skip subtracts 4.
				writer.Write(signalIndex);
				writer.Write(extractResult.Count);			/* 写入抽取倍数个数 */

				foreach (var key in extractResult.Keys)		/* 迭代抽取倍数 */
				{
					writer.Write(key);								/* 写入抽取倍数 */
					var val = extractResult[key];
					writer.Write(val[0].Length);					/* 写入抽取数据量（整个key倍数下抽取的数据长度）*/
					foreach (var vals in val)						/* 写入抽取点数据 */
					{
						foreach (var vvals in vals)
						{
							writer.Write(vvals);
						}
					}
					writer.Flush();
				}

				extractResult.Clear();
				extractResult = null;
			}
			catch (System.Exception ex)
			{
				EDM.Utils.Utility.Log(ex);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null; //方便垃圾收集
				}
			}
		}

		/// <summary>
		/// Gives the min/max pair for frames startIndex to endIndex of the cache. A single frame
		/// gives its cached buffer itself, not a copy; a range gathers one pair per frame and
		/// reduces them with GetMinMaxPointPair. Any exception, such as a missing key, yields false
		/// and a null buffer.
		/// </summary>
		internal static bool GetBufferByFrame(Dictionary<long,MinMaxDataPair> minMaxCache,int startIndex, int endIndex, out double[][] minMaxBuffer)
		{
			minMaxBuffer = null;
			try
			{

				if (startIndex == endIndex)
				{
					minMaxBuffer = minMaxCache[startIndex].MinMaxBuffer;
					return true;
				}

				double[][] buffer = new double[2][];
				buffer[0] = new double[(endIndex - startIndex + 1)*2];
				buffer[1] = new double[(endIndex - startIndex + 1)*2];

				int index = 0;
				// Frames beyond the cache are skipped. Then the last pair fills the rest, so the
				// buffer has no trailing zero pair that could pass for a real minimum.
				for (int i = startIndex; i <= endIndex && minMaxCache.Count > i; i++)
				{
					var dataBuffer = minMaxCache[i].MinMaxBuffer;

					Array.Copy(dataBuffer[0], 0, buffer[0], index, 2);
					Array.Copy(dataBuffer[1], 0, buffer[1], index, 2);

					index += 2;
				}

				// Example: frames 4 to 7 with six cached frames copy frames 4 and 5, then repeat
				// frame 5's pair twice. If startIndex is already past the cache nothing is copied,
				// index - 2 is negative and the copy throws, so the method returns false.
				while (index < buffer[0].Length)
				{
					Array.Copy(buffer[0], index-2, buffer[0], index, 2);
					Array.Copy(buffer[1], index-2, buffer[1], index, 2);

					index += 2;
				}

				minMaxBuffer = GetMinMaxPointPair(buffer);

				return true;
			}
			catch
			{
				
			}

			return false;
		}

		/// <summary>
		/// Scans the first size values, or all when size is null, in one pass for the minimum and
		/// maximum y; strict comparisons keep the first occurrence of each, and size must not
		/// exceed the arrays' length. Null input or a null axis gives null; when no value compares,
		/// as with zero values or all NaN, all four outputs are NaN.
		/// </summary>
		internal static double[][] GetMinMaxPointPair(double[][] orignalDataFlow, int? size = default)
		{
			if (orignalDataFlow == null)
				return orignalDataFlow;

			if (orignalDataFlow[0] == null || orignalDataFlow[1] == null)
				return null;

			//增加多帧计算处理
			int count = size ?? orignalDataFlow[0].Length;
			var retValue = new double[2][];
			retValue[0] = new double[2];
			retValue[1] = new double[2];

			long minIndex = -1;
			long maxIndex = -1;
			double minValue = double.PositiveInfinity;
			double maxValue = double.NegativeInfinity;
			for (int i = 0; i < count; i++)
			{
				var val = orignalDataFlow[1][i];
				if (val > maxValue)
				{
					maxValue = val;
					maxIndex = i;
				}

				if (val < minValue)
				{
					minValue = val;
					minIndex = i;
				}
			}

			if (minIndex == -1 || maxIndex == -1)
			{
				retValue[0][0] = double.NaN;
				retValue[0][1] = double.NaN;
				retValue[1][0] = double.NaN;
				retValue[1][1] = double.NaN;
				return retValue;
			}

			if (double.IsNegativeInfinity(maxValue))
			{
				maxValue = 0;
			}

			if (double.IsPositiveInfinity(minValue))
			{
				minValue = 0;
			}

			// The pair is ordered by position. Example: y 4, 7, 2 gives max 7 at 1 and min 2 at 2,
			// so the maximum comes first: y 7, 2.
			var changed = minIndex > maxIndex;
			retValue[1][0] = changed ? maxValue : minValue;
			retValue[1][1] = changed ? minValue : maxValue;

			retValue[0][0] = changed ? orignalDataFlow[0][maxIndex] : orignalDataFlow[0][minIndex];
			retValue[0][1] = changed ? orignalDataFlow[0][minIndex] : orignalDataFlow[0][maxIndex];

			return retValue;
		}

		/// <summary>
		/// 强制缓存一个区段
		/// 1. 根据指定区段截断原始数据，针对最前，最后进行截断如果在指定区段外
		/// 2. 调用动态抽点替换截断的数据
		/// </summary>
		/// <param name="source">原始信号</param>
		/// <param name="startx">起始X坐标</param>
		/// <param name="endx">结束X坐标</param>
		/// <returns>抽点后的结果集</returns>
		internal double[][] CutDataWithRange(double[][] source, double startx, double endx)
		{
			int cutStart, cutEnd;
			cutStart = cutEnd = -1;
			int length = source[0].Length;

			for (int i = 0; i < length; i++)
			{
				if (source[0][i] >= startx && cutStart == -1)
				{
					cutStart = i;
				}

				if (source[0][i] >= endx && cutEnd == -1)
				{
					cutEnd = i;
					break;
				}
			}

			if (cutEnd > cutStart)
			{
				length = cutEnd - cutStart + 1;
				var retValues = new double[2][];
				retValues[0] = new double[length];
				retValues[1] = new double[length];
				System.Array.Copy(source[0], cutStart, retValues[0], 0, length);
				System.Array.Copy(source[1], cutStart, retValues[1], 0, length);
				return retValues;
			}
			else
			{
				return source;
			}
		}

		/// <summary>
		/// Reduces only the part of the signal between startx and endx: each frame is split into
		/// segments of 2 * ReduceFactorCount values, each segment is cut to the range and reduced
		/// to one pair, and the pairs are resampled by InternalExtract to MaxDisplayCount. Frames
		/// with fewer values than one segment are cut and reduced whole instead.
		/// </summary>
		internal double[][] Get3DBlockSignaExtractResult(double startx,double endx)
		{
			var reduceBaseSize = this.ReduceFactorCount * 2;
			// Whole segments per frame; values after the last one in a frame are not covered.
			// Example: FrameSize 3000 and factor 512 give 2 segments of 1024 values.
			var frameValueToBeProc = (int) ExtractingSource.FrameSize / reduceBaseSize;

			int actCount = 0;
			List<double[][]> caches = new List<double[][]>((int) ExtractingSource.FrameCount);

			if (frameValueToBeProc > 0)
			{
				double[][] segData = new double[2][];
				segData[0] = new double[reduceBaseSize];
				segData[1] = new double[reduceBaseSize];
				for (int i = 0; i < (int)ExtractingSource.FrameCount; i++)
				{
					var dataBuffer = ExtractingSource.GetRawFrame(i);

					//循环的退出 如果当前xvalue的值在指定值区间之外
					if (dataBuffer[0][dataBuffer[0].Length - 1] < startx)
					{
						continue;
					}
					else if (dataBuffer[0][0] > endx)
					{
						// Frames are read in order, so the first frame that starts past endx ends
						// the scan.
						break;
					}

					for (int j = 0; j < frameValueToBeProc; j++)
					{
						Array.Copy(dataBuffer[0], j * reduceBaseSize, segData[0], 0, reduceBaseSize);
						Array.Copy(dataBuffer[1], j * reduceBaseSize, segData[1], 0, reduceBaseSize);

						var startValue = segData[0][0];
						var endValue = segData[0][segData[0].Length - 1];

						// Segments outside the range are skipped as whole frames are above.
						if (endValue < startx)
						{
							continue;
						}
						else if (startValue > endx)
						{
							// This break leaves only the frame's segment loop; the next frame is
							// still read, and the frame test above then ends the outer loop.
							break;
						}

						// The cut goes to its own array, so segData keeps its size for the next copy.
						var rangeData = segData;
						if (startValue < startx || endValue > endx)
						{
							rangeData = CutDataWithRange(segData, startx, endx);
						}

						var segRet = GetMinMaxPointPair(rangeData);
						if (segRet != null)
						{
							actCount += 2;
							caches.Add(segRet);
						}
					}
				}

				segData = null;
			}
			else
			{
				for (int i = 0; i < (int)ExtractingSource.FrameCount; i++)
				{
					var dataBuffer = ExtractingSource.GetRawFrame(i);

					//循环的退出 如果当前xvalue的值在指定值区间之外
					if (dataBuffer[0][dataBuffer[0].Length - 1] < startx)
					{
						continue;
					}
					else if (dataBuffer[0][0] > endx)
					{
						break;
					}
					var startValue = dataBuffer[0][0];
					var endValue = dataBuffer[0][dataBuffer[0].Length - 1];
					if (startValue < startx || endValue > endx)
					{
						dataBuffer = CutDataWithRange(dataBuffer, startx, endx);
					}

					var temp = GetMinMaxPointPair(dataBuffer);
					if (temp != null)
					{
						actCount += 2;
						caches.Add(temp);
					}
				}
			}

			// Each cached pair fills two slots, so actCount is twice the number of pairs.
			double[][] retRaw = new double[2][];
			retRaw[0] = new double[actCount];
			retRaw[1] = new double[actCount];

			for (int i = 0; i < caches.Count; i++)
			{
				Array.Copy(caches[i][0],0, retRaw[0],i*2, 2);
				Array.Copy(caches[i][1], 0, retRaw[1], i * 2, 2);
			}

			caches = null;

			//Step 2: 根据信号重新坐标
		    retRaw = this.InternalExtract(retRaw);

			return retRaw;
		}


		/// <summary>
		/// Same segment reduction over the whole signal, with no range cut.
		/// </summary>
		internal double[][] Get3DBlockSignaExtractResult()
		{
			var reduceBaseSize = this.ReduceFactorCount * 2;
			var frameValueToBeProc = (int)ExtractingSource.FrameSize / reduceBaseSize;

			int actCount = 0;
			List<double[][]> caches = new List<double[][]>((int) ExtractingSource.FrameCount);

			if (frameValueToBeProc > 0)
			{
				double[][] segData = new double[2][];
				segData[0] = new double[reduceBaseSize];
				segData[1] = new double[reduceBaseSize];
				for (int i = 0; i < (int)ExtractingSource.FrameCount; i++)
				{
					var dataBuffer = ExtractingSource.GetRawFrame(i);
					for (int j = 0; j < frameValueToBeProc; j++)
					{
						Array.Copy(dataBuffer[0], j*reduceBaseSize, segData[0], 0, reduceBaseSize);
						Array.Copy(dataBuffer[1], j*reduceBaseSize, segData[1], 0, reduceBaseSize);

						var segRet = GetMinMaxPointPair(segData);
						if (segRet != null)
						{
							actCount += 2;
							caches.Add(segRet);
						}
					}
				}

				segData = null;
			}
			else
			{
				for (int i = 0; i < (int)ExtractingSource.FrameCount; i++)
				{
					var dataBuffer = ExtractingSource.GetRawFrame(i);			
					var temp = GetMinMaxPointPair(dataBuffer);
					if (temp != null)
					{
						actCount += 2;
						caches.Add(temp);
					}
				}
			}

			double[][] retRaw = new double[2][];
			retRaw[0] = new double[actCount];
			retRaw[1] = new double[actCount];

			for (int i = 0; i < caches.Count; i++)
			{
				Array.Copy(caches[i][0], 0, retRaw[0], i * 2, 2);
				Array.Copy(caches[i][1], 0, retRaw[1], i * 2, 2);
			}

			caches = null;

			//Step 2: 根据信号重新坐标
			retRaw = this.InternalExtract(retRaw);

			return retRaw;
		}

		#region IDisposable 成员

		/// <summary>
		/// Disposes the worker and drops the results; ExtractingResult becomes null, and only
		/// LoadMinMaxDatas creates it again.
		/// </summary>
		public void Dispose()
		{
			if (bwExtractor != null)
			{
				bwExtractor.Dispose();
				bwExtractor = null;
			}

			if (ExtractingResult != null)
			{
				ExtractingResult.Clear();
				ExtractingResult = null;
			}

			minMaxData = null;
		}

		#endregion
	}
}
