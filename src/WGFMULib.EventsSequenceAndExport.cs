using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace WGFMU_SAMPLE_Lib
{
	public partial class WGFMULib
	{
		//******************************************************************************************
		/// <summary>
		/// Set sampling measurement event to the pattern defined by the 'PatternName'  
		/// </summary>
		/// <param name="PatternName"> searches for the 'PatternName' pattern defined in the 'WGFMU.AddPattern' function</param>
		/// <param name="MeasEventName"> event name of the sampling measurement event set to the pattern </param>
		/// <param name="SamplingMode">0 : Linear, 1: Log10, 2: Log25 </param>
		/// <param name="InitialInterval"> initial measurement time interval in seconds </param>
		/// <param name="SamplingPoints"> number of sampling points</param>
		/// <param name="AveragingTime"> duration of averaging in seconds</param>
		/// <param name="MeasurementDelay"> duration from the start of the pattern to the first measurement in seconds</param>
		/// <param name="RawData">0: for GetForceValues or 1: RawData for GetRawValues</param>
		//******************************************************************************************

		public void SetSamplingMeasEvent(string PatternName, string MeasEventName, int SamplingMode, double InitialInterval, int SamplingPoints, double AveragingTime, double MeasurementDelay, int RawData)
		{
	
			// Status holds the code passed to the rethrown exception; an empty message in the
			// catch block means the text is fetched from WGFMU.getError instead.
			int Status = 0;
			string StrFunctionName = "SetSamplingMeasEvent";

			int i = 0;
			double time = 0.0;

			// Base is the base of the logarithmic spacing. Point i is placed at
			// InitialInterval*(10^(i/Unit) - 1) after the delay.
			double Base = 10.0;
			double Unit = 0.0;
			double log_base = 0.0;
			double MinimumIntervalTime = 0.0;

			try 
			{
				//check arguments	
				if(!(SamplingMode == 0 || SamplingMode == 1 || SamplingMode == 2))
				{
					Status = WGFMU_SAMPLE_LIB_ERROR;
					throw new WGFMULibException(Status," Sampling mode must be 0: Linear, 1: Log10 or 2: Log25.");
				}

				// Linear mode hands the whole train to the instrument as one event: SamplingPoints
				// samples spaced InitialInterval apart, each averaged over AveragingTime.
				if(SamplingMode == 0)
				{
					Status  = WGFMU.setMeasureEvent(PatternName, MeasEventName, MeasurementDelay ,SamplingPoints, InitialInterval, AveragingTime,RawData);
					if(Status != 0) 
					{
						throw new WGFMULibException(Status,"");
					}
				}
				else
				{
					// Unit is the number of points per decade: 10 for Log10 and 25 for Log25. Only
					// modes 1 and 2 reach this branch, so Unit is never left at zero.
					if(SamplingMode == 1)
					{
						Unit = 10.0;
					}
					else if(SamplingMode == 2)
					{
						Unit = 25.0;
					}
					// log_base is the exponent step between points, 1/Unit. For example, with
					// Log10 it is 0.1, so every tenth point multiplies the offset term by 10.
					log_base = 1.0/Unit;
					// The smallest gap is the one between points 0 and 1,
					// InitialInterval*(10^(1/Unit) - 1). For example, with InitialInterval = 1e-6
					// and Log10, 10^0.1 - 1 is about 0.2589, giving about 259 ns.
					MinimumIntervalTime = InitialInterval*(Math.Pow(Base,log_base) - 1.0);
					// The gap is rounded to a 10 ns grid so the comparison and the error text use
					// the same value the user sees. For example, 258.9 ns becomes 260 ns.
					MinimumIntervalTime = 0.00000001 * Math.Round(MinimumIntervalTime/0.00000001);
					// Later gaps only grow, so checking the first gap is enough to keep every
					// averaging window from overlapping the next point.
					if(MinimumIntervalTime < AveragingTime)
					{
						throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR,"Minimum interval, "+ DoubleToTrimedString(MinimumIntervalTime) + ", must be larger than the averaging time");
					}
					// Log spacing cannot be expressed as one evenly spaced event, so a separate
					// one-point event is added per sample, all under the same event name. Point 0
					// falls at exactly MeasurementDelay because 10^0 - 1 = 0. Zero or negative
					// SamplingPoints adds no events.
					for(i = 0; i < SamplingPoints; i++)
					{
						time = log_base * i;
						time = MeasurementDelay + InitialInterval*(Math.Pow(Base,time) - 1.0);
						// For a single point the interval argument has no spacing effect, so
						// AveragingTime is passed in that position as well.
						Status  = WGFMU.setMeasureEvent(PatternName, MeasEventName , time ,1, AveragingTime,AveragingTime,RawData); 
						if(Status != 0) 
						{
							throw new WGFMULibException(Status,"");
						}
					}
				}
			}
			catch (WGFMULibException err)
			{
				// An empty message marks an instrument-side failure, so the text is read from the
				// driver. The buffer gets one extra slot beyond the reported size.
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				// The function name is put in front of both kinds of message so the caller can see
				// which helper failed.
				ErrMsg.Insert(0,StrFunctionName + ":");
				// Close() runs before every rethrow, so a failed call here also closes the session
				// and callers must reopen it before trying again.
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Set StaircaseSweep measurement event to the pattern defined by the 'PatternName'  
		/// </summary>
		/// <param name="PatternName"> searches for the 'PatternName' pattern definedin the 'WGFMU.AddPattern' function</param>
		/// <param name="MeasEventName"> pattern name to set StaircaseSweepMeasEvent to the pattern </param>
		/// <param name="Hold"> duration from the start of the pattern to the start of the sweep in seconds </param>
		/// <param name="StepNum"> number of sweep steps in integer</param>
		/// <param name="MeasurementDelay"> duration from the end of the each step to the start of the measurement event in seconds </param>
		/// <param name="AveragingTime"> duration of averaging in seconds</param>
		/// <param name="StepDelay"> duration from the end of the ADC converting of the measurement event to the start of the next force event in seconds</param>
		/// <param name="RawData"> 0: binary conversion please use GetForceValues per the measurement event  1: raw data please use GetRawValues per the measurement event</param>
		//******************************************************************************************

		public void SetSweepMeasEvent(string PatternName, string MeasEventName, double Hold, int StepNum, double MeasurementDelay,  double AveragingTime, double StepDelay, int RawData)
		{
			int Status = 0;
			string StrFunctionName = " CreateSweepMeasEvent";
			double Start,Interval;

			try
			{
				// The first measurement starts MeasurementDelay after the hold ends. Each later
				// step comes one full step period after the one before it.
				Start = Hold+MeasurementDelay;
				// The step period is delay + averaging + post-measure delay. For example, 1e-6 +
				// 2e-6 + 1e-6 gives 4 µs between measurements. This must match the Dwell plus Rise
				// used when the waveform is built.
				Interval = MeasurementDelay+AveragingTime+StepDelay;
				Status = WGFMU.setMeasureEvent(PatternName, MeasEventName,  Start, StepNum , Interval, AveragingTime,RawData); 
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Set SMURangeChange event of the two-level SMUs event to the pattern defined by the 'PatternName' 
		/// </summary>
		/// <param name="PatternName"> searches for the 'PatternName' pattern definedin the 'WGFMU.AddPattern' function</param>
		/// <param name="RangeEventName"> pattern name to set MeasRange event to the pattern </param>
		/// <param name="TimetoChange"> specify the sourcing time in second to force the voltage, which must be larger than MeasRange change latency of 200 ns</param>
		/// <param name="RangeIndex">specify the MeasRange index ranges from 0 to 4</param>
		//******************************************************************************************

		public void SetMeasRangeEvent(string PatternName, string RangeEventName, double TimetoChange, int RangeIndex)
		{
			int Status = 0;
			string StrFunctionName = "SetMeasRangeEvent";

			try
			{
				// TimetoChange and RangeIndex go straight to the driver without checks here;
				// out-of-range values come back as a nonzero status.
				Status = WGFMU.setRangeEvent(PatternName, RangeEventName, TimetoChange,RangeIndex);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}		
		}

		//******************************************************************************************
		/// <summary>
		/// Get the total duration of the output pattern defined by 'PatternName'
		/// </summary>
		/// <param name="PatternName"> searches for the 'PatternName' pattern</param>
		/// <param name="PatternDuraiton">the total pattern duration in second</param>
		//******************************************************************************************

		public void GetPatternDuration (string PatternName, out double PatternDuraiton) 
		{
			int Status = 0;
			string StrFunctionName = "GetPatternDuration";
			int Size = 0;
			double[] ForceTime,ForceValue;
			
			try
			{
				// The size is queried first so the arrays can be allocated to fit before the
				// values are fetched.
				Status = WGFMU.getPatternForceValueSize(PatternName,ref Size);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
				ForceTime = new double[Size];
				ForceValue = new double[Size];
				Status = WGFMU.getPatternForceValues(PatternName,0,ref Size,ForceTime,ForceValue);
				if(Status != 0) 
				{
					throw new  WGFMULibException(Status,"");
				}
				// The last force time is taken as the pattern length. If the pattern has no points
				// this indexes element -1 and ends in the general exception handler.
				PatternDuraiton = ForceTime[ForceTime.Length-1];
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}
	
		//******************************************************************************************
		/// <summary>
		/// Associate a measurement/ranging pattern to the sequence
		/// </summary>
		/// <param name="ChannelId"> channel ID used in the WGFMU.SetMeasureEvent function</param>
		/// <param name="PatternName"> searches for the 'PatternName' pattern</param>
		/// <param name="LoopCount">loop counts of patterns</param>
		//******************************************************************************************

		public void AddSequence(int ChannelId, string PatternName, double LoopCount)
		{
			int Status = 0;
			string StrFunctionName = "AddSequence";

			try
			{
				// LoopCount is a double because the driver's addSequence takes a double count.
				Status = WGFMU.addSequence(ChannelId, PatternName, LoopCount);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Output waveform data in the offline ASCII file
		/// </summary>
		/// <param name="FileName"> file name of the data </param>
		//******************************************************************************************


		public void ExportAscii(string FileName)
		{
			int Status = 0;
			string StrFunctionName = "ExportAscii";

			try
			{
				Status = WGFMU.exportAscii(FileName);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Get a channel's waveform data
		/// </summary>
		/// <param name="ChNum"> channel ID for getting the waveform data</param>
		/// <param name="ForceTime">force time of the waveform data</param>
		/// <param name="ForceValue"> force value of the waveform data</param>
		/// <param name="MeasTime">measurement timing data</param>
		//******************************************************************************************

		public void GetPatternData(int ChNum, out double[] ForceTime, out double[] ForceValue, out double[] MeasTime)
		{
			int Status = 0;
			string StrFunctionName = "GetPatternData";
			int MeasTimeSize = 0;
			double ForceValueSizeDouble = 0.0;
			int ForceValueSize = 0;

			try
			{
				Status = WGFMU.getMeasureTimeSize(ChNum, ref MeasTimeSize);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
				MeasTime = new double[MeasTimeSize];
				// The times are fetched only when there are measure points. A channel with no
				// measurements still gets an empty, non-null MeasTime array.
				if(MeasTimeSize != 0)
				{
					Status = WGFMU.getMeasureTimes(ChNum, 0 ,ref MeasTimeSize,MeasTime);
					if(Status != 0) 
					{
						throw new WGFMULibException(Status,"");
					}
				}
				// The force value count comes back as a double and is truncated to int before the
				// arrays are sized.
				Status = WGFMU.getForceValueSize(ChNum, ref ForceValueSizeDouble);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
				ForceValueSize = (int)ForceValueSizeDouble;
				ForceTime = new double[ForceValueSize];
				ForceValue = new double[ForceValueSize];
				Status = WGFMU.getForceValues(ChNum, 0.0,ref ForceValueSize, ForceTime,ForceValue);
				if(Status != 0) 
				{
					throw new WGFMULibException(Status,"");
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Save the output pattern data with the measured data at the measurement points
		/// </summary>
		/// <param name="FileName"> file name to save measured pattern data</param>
		/// <param name="ChannelList">ID array of channel defined by WGFMU.connect command in 'pChIDArray' argument</param>
		/// <param name="ForceTime">source time array that have voltage forced by the channelList</param>
		/// <param name="ForceValue"> source value array that actually force voltage per the ForceTime array </param>
		/// <param name="MeasTime">actual measurement timing per channel per event</param>
		//******************************************************************************************

		private void SavePatternData(string FileName, ref int[] ChannelList, ref double[][] ForceTime, ref double[][] ForceValue , ref  double[][] MeasTime)
		{
			int MaxSize = 0,Pos=0;
			int i,j,k,l,n;
			string LineText = "";
			// The writer is opened before the try block, so a bad path throws without the function
			// name being added. The writer is not closed on the error paths.
			StreamWriter sw = new StreamWriter(FileName);
			double[][] ValueAtMeas = new double[MeasTime.Length][];
			string StrFunctionName = "ExportPatternData()";

			try
			{
				// allocate the value arrays at the measurement points
				for(i = 0; i < MeasTime.Length; i++)
				{
					// A null MeasTime entry gets a zero-length value array, so later indexing by
					// channel stays aligned with ChannelList.
					if(MeasTime[i] != null)
					{
						n = MeasTime[i].Length;
					}
					else
					{
						n = 0;
					}
					ValueAtMeas[i] = new double[n];
				}

				//create ValueAtMeas data
				for(l = 0; l < ChannelList.Length; l++)
				{
					Pos = 0;
					if(MeasTime[l] != null)
					{
						// This interpolates the forced waveform at each measure time. Both arrays
						// are assumed to be in ascending time order, and Pos resumes the scan
						// where the previous force segment stopped.
						for(k = 0; k < ForceTime[l].Length-1; k++)
						{
							for(i = Pos; i < MeasTime[l].Length; i++)
							{
								// A measure time that lands exactly on a force point takes that
								// value without interpolation. The last force point itself is
								// never matched, because k stops at Length-2.
								if(MeasTime[l][i] == ForceTime[l][k])
								{
									ValueAtMeas[l][i] = ForceValue[l][k];
								}
								else if(MeasTime[l][i] > ForceTime[l][k] && MeasTime[l][i] < ForceTime[l][k+1])
								{
									// This is linear interpolation between force points k and k+1.
									// For example, 0 V at 0 s to 1 V at 10 µs gives 0.3 V at 3 µs.
									ValueAtMeas[l][i] = ForceValue[l][k] + 
										(ForceValue[l][k+1]-ForceValue[l][k]) / (ForceTime[l][k+1]-ForceTime[l][k]) * (MeasTime[l][i]-ForceTime[l][k]);
								}
								else
								{
									// The first measure time past this segment breaks the scan,
									// and the next segment resumes from that point.
									Pos = i;
									break;
								}
							}
						}
					}
				}

				// The row count is the longest force or measure array over all channels, so
				// shorter columns are padded with empty cells.
				for(j  = 0; j  < ForceTime.Length; j++)
				{
					if(ForceTime[j] != null)
					{
						if(MaxSize < ForceTime[j].Length)
						{
							MaxSize = ForceTime[j].Length;
						}
					}
				}

				for(j  = 0; j  < MeasTime.Length; j++)
				{
					if(MeasTime[j] != null)
					{
						if(MaxSize < MeasTime[j].Length)
						{
							MaxSize = MeasTime[j].Length;
						}
					}
				}

				//set column title
				LineText="";
				for (i = 0; i < ChannelList.Length; i++)
				{
					// Each channel takes four columns: force time, force value, measure time, and
					// the interpolated value at that measure time.
					LineText = LineText + ChannelList[i] + " Force Time (s)," + ChannelList[i] + " Force Value,"+ ChannelList[i] + " Measure Time (s)," + ChannelList[i] + " Value at Measre,";
				}
				sw.WriteLine(LineText);

				//export pattern data
				for (k = 0;k < MaxSize; k++)
				{
					LineText="" ;
					for (i = 0; i < ChannelList.Length; i++)
					{
						// Channels whose MeasTime entry is null write no cells at all, which would
						// shift the following columns under the wrong header.
						if(MeasTime[i] != null)
						{
							// The four cases pad whichever of the force pair or the measure pair
							// has run out, so every row keeps four cells per channel.
							if(k < ForceTime[i].Length  && k < MeasTime[i].Length)
							{
								LineText = LineText + DoubleToTrimedString(ForceTime[i][k]) +"," + ForceValue[i][k].ToString("E") + "," + DoubleToTrimedString(MeasTime[i][k]) + "," + ValueAtMeas[i][k].ToString("E") + ",";
							}
							else if(k < ForceTime[i].Length && k >= MeasTime[i].Length)
							{
								LineText = LineText + DoubleToTrimedString(ForceTime[i][k]) +"," + ForceValue[i][k].ToString("E") + ",,,";
							}
							else if(k >= ForceTime[i].Length && k < MeasTime[i].Length)
							{
								LineText = LineText + ",," + DoubleToTrimedString(MeasTime[i][k]) + "," + ValueAtMeas[i][k].ToString("E") + ",";
							}
							else
							{
								LineText = LineText + ",,,,";
							}
						}
					}
					sw.WriteLine(LineText);
				}
				sw.Close();
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//***************************************************************************************
		/// <summary>
		///  Get the measured data per channel and save to csv
		/// </summary>
		/// <param name="ChannelList">list of channel number which defined by WGFMU.connect command in 'pChIDArray' argument</param>
		/// <param name="FileName"> file name for exporting the data</param>
		//***************************************************************************************

		public void ExportWavefomrData(ref int[] ChannelList, string FileName)
		{
			string StrFunctionName = "ExportPatternData";
			int i;	 
			double[][] MeasTime = new double[ChannelList.Length][];	
			double[][] ForceTime = new double[ChannelList.Length][];
			double[][] ForceValue = new double[ChannelList.Length][];

			try
			{				
				// Every channel's data is read before the file is opened, so an instrument error
				// leaves no partly written file behind.
				for(i=0;i<ChannelList.Length; i++)
				{
					GetPatternData(ChannelList[i], out ForceTime[i], out ForceValue[i], out MeasTime[i]);	
				}
				SavePatternData(FileName,ref ChannelList,ref  ForceTime,ref  ForceValue, ref MeasTime);	
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				// Unlike the other helpers, this one does not call Close(), because the inner
				// calls have already done so before rethrowing.
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}

		//***************************************************************************************
		/// <summary>
		///  Output the pattern data per the user's request
		/// </summary>
		/// <param name="ChannelList">ID array of channel defined by WGFMU.connect command in 'pChIDArray' argument</param>
		//***************************************************************************************

		public void ValidatePattern (ref int[] ChannelList)
		{
			string StrFunctionName = "ValidatePattern()";
			string SaveFileName = "";
			DialogResult result = DialogResult.None;
			SAVEFILEMODE frmMod = new SAVEFILEMODE();

			// The mode dialog is shown outside the try block, so a failure in the form itself is
			// not wrapped or prefixed.
			result = frmMod.ShowDialog();
			try
			{
			
				if(result == DialogResult.OK)
				{
					GetSaveFileName("TEXT",out SaveFileName);
					// An empty name means the save dialog was cancelled, and nothing is exported.
					if(SaveFileName != "")
					{
						// ExportMode 0 writes the driver's ASCII dump. Mode 1 writes the
						// per-channel CSV with interpolated values. Any other value does nothing.
						if(frmMod.ExportMode == 0)
						{
							ExportAscii(SaveFileName);	
						}
						else if(frmMod.ExportMode == 1)
						{
							ExportWavefomrData(ref ChannelList,SaveFileName);	
						}
					}
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
			finally
			{
				frmMod.Dispose();
			}
		}

		//******************************************************************************************
		/// <summary>
		/// Ask the user for the file to save to, starting in the folder chosen last time
		/// </summary>
		/// <param name="FileType">"TEXT": text files (*.txt)</param>
		/// <param name="FileName">the chosen file, or "" when the dialog was cancelled</param>
		//******************************************************************************************

		private void GetSaveFileName(string FileType, out string FileName)
		{
			SaveFileDialog Dialog = new SaveFileDialog();

			FileName = "";
			if(FileType == "TEXT")
			{
				Dialog.Filter = "Text files (*.txt)|*.txt";
			}
			Dialog.InitialDirectory = SaveFileInitialDirectory;
			if(Dialog.ShowDialog() == DialogResult.OK)
			{
				FileName = Dialog.FileName;
				SaveFileInitialDirectory = Path.GetDirectoryName(FileName);
			}
			Dialog.Dispose();
		}

		//******************************************************************************************
		/// <summary>
		/// Create a staircase sweep source by using WGFMU.createPattern, WGFMU.addVector and WGFMU.createMergedPattern functions
		/// </summary>
		/// <param name="MeasEnable"> 1: set the sweep measurement event to the pattern</param>
		/// <param name="PatternName"> pattern name to create the sweep</param>
		/// <param name="MeasEventName"> measurement name for SetSweepMeasEvent </param>
		/// <param name="OutputSequenceDelay">duration from the end of the previous pattern export to the start of the first sweep </param>
		/// <param name="InitV">the initial output voltage (a force source setting)</param>
		/// <param name="InitHold">voltage holding time at the initial condition in seconds </param>
		/// <param name="InitToStartTransient">transient time required to change from the initial value to the sweep start value</param>
		/// <param name="Hold"> voltage holding time in seconds at the first voltage step on a voltage sweep</param>
		/// <param name="StartV"> sweep start voltage</param>
		/// <param name="StopV"> sweep stop voltage</param>
		/// <param name="StepNum"> number of sweep steps</param>
		/// <param name="StepRise"> transient time required to change from a step voltage to the next </param>
		/// <param name="MeasDelay"> duration from the end of the transient time to the start of the measurement event in seconds </param>
		/// <param name="AveragingTime"> duration of averaging in seconds</param>
		/// <param name="StepDelay"> duration from the end of the ADC converting of the measurement event to the start of the next force event in seconds</param>
		/// <param name="TerminationDelay">duration from the end of the sweep sequence to the start of termination in seconds  </param>
		/// <param name="TermV">termination voltage</param>
		/// <param name="StopToTermTransient"> transient time required to change from the final sweep value to the termination voltage</param>
		/// <param name="TermHold">voltage holding time in seconds at the termination voltage </param>
		/// <param name="EnableDualSweep">0:normal staircase sweep 1: dualsweep staircase sweep</param>
		/// <param name="DualSweepDelay">holding duration between forward and reverse sweep</param>
		/// <param name="RawData"> 0: ForceValues (binary conversion per the measurement point) 1: RawData</param>
		/// <param name="MeasOrigin"> start time of the sweep measurement event, set when the measurement is enabled</param>
		//******************************************************************************************

		public void CreateStaircaseSweepSource(int MeasEnable,string PatternName, string MeasEventName, double OutputSequenceDelay, double InitV, double InitHold, double  InitToStartTransient, double Hold, double StartV, double StopV, int StepNum, double StepRise, double MeasDelay,  double AveragingTime, double StepDelay, double TerminationDelay, double TermV, double StopToTermTransient, double TermHold,int EnableDualSweep, double DualSweepDelay, int RawData,ref double MeasOrigin)
		{
			int Status = 0;
			string StrFunctionName = "CreateStaircaseSweepSource";
			double Initial_V,InitialHold,InitialToStartTransient,Start_Hold,StartV0;
			double StopV0,Rise,Dwell,AveragingTime0,StepDelay0,TerminationHold;
			double StopToTermTransient0,MeasDelay0,HoldTermination,TerminationV,SweepOrigin;
			int StepNum0;
			string PatternN = "";
			string EventN = "";
			string FwdPatternN = "";
			string RevPatternN = "";
			string FwdEventN = "";
			string RevEventN = "";
			
			try
			{
				// Each validation failure throws with status -1 and its own message text, so the
				// catch block uses that text and does not query the driver.
				if(Hold < 0.0)
				{
					Status = -1;
					throw new WGFMULibException(Status,"Hold must be larger than 0 sec.");
				}
				if(StepNum < 1)
				{
					Status = -1;
					throw new WGFMULibException(Status,"Step number of the sweep must be larger than 1.");
				}
				// StepRise must be at least about 10 ns, since every step needs a nonzero
				// transition.
				if(StepRise < 9.99e-09)
				{
					Status = -1;
					throw new WGFMULibException(Status,"StepRise must be equal or larger than "+(9.99e-09).ToString("E"));
				}
				if(MeasDelay < 0.0)
				{
					Status = -1;
					throw new WGFMULibException(Status,"StepDelay must be equal or larger than 0 sec.");
				}
				if(EnableDualSweep != 0 && EnableDualSweep != 1)
				{
					Status = -1;
					throw new WGFMULibException(Status,"DualSweep must 0:Disable or 1:Enable.");
				}
				if(DualSweepDelay < 0.0)
				{
					Status = -1;
					throw new WGFMULibException(Status," DualSweepDelay must be larger than 0 sec.");
				}
				// In single-sweep mode the whole staircase, from the initial level through
				// termination, goes into the one pattern named PatternName.
				if(EnableDualSweep == 0)
				{
					PatternN = PatternName;
					EventN = MeasEventName;
					Initial_V = InitV;
					InitialHold = InitHold;
					InitialToStartTransient = InitToStartTransient;
					StartV0 = StartV;
					StopV0 = StopV;
					StepNum0 = StepNum;
					Rise = StepRise;
					// Dwell is the flat part of each step. Rise plus Dwell equals the measurement
					// Interval from SetSweepMeasEvent, which keeps each measurement locked to its
					// step. For example, 1+2+1-0.1 µs gives a 3.9 µs flat part.
					Dwell = MeasDelay+AveragingTime+StepDelay-StepRise; 
					StepDelay0 = StepDelay;
					TerminationV = TermV;
					StopToTermTransient0 = StopToTermTransient;
					// A positive OutputSequenceDelay is added to the start and termination holds.
					// A negative one is added in magnitude to the initial and final holds, so the
					// sweep is padded at both ends either way.
					if(OutputSequenceDelay >= 0.0)
					{
						InitialHold = InitHold;
						Start_Hold = OutputSequenceDelay + Hold;
						// SweepOrigin is the time the first step ends its hold: initial hold,
						// transition, sequence delay, then Hold. It becomes the Hold argument of
						// SetSweepMeasEvent.
						SweepOrigin = (InitHold+InitToStartTransient+OutputSequenceDelay+Hold);
						HoldTermination = TerminationDelay + OutputSequenceDelay;
						TerminationHold = TermHold;
					}
					else
					{
						InitialHold = (InitHold+ -1.0*OutputSequenceDelay);
						Start_Hold = Hold;
						// Here -OutputSequenceDelay is positive, so the origin moves later by the
						// amount added to InitialHold.
						SweepOrigin = (InitHold+InitToStartTransient-OutputSequenceDelay+Hold);
						HoldTermination = TerminationDelay;
						TerminationHold = TermHold +  -1.0*OutputSequenceDelay;
					}
					// MeasDelay and AveragingTime are passed as the delay and averaging for the
					// measurement event. StepDelay completes the step period.
					MeasDelay0 = MeasDelay;
					AveragingTime0 = AveragingTime;
					CreateStairecaseSweepWaveform(PatternN,Initial_V,InitialHold,InitialToStartTransient,Start_Hold,StartV0,StopV0,StepNum0,
						Rise,Dwell,HoldTermination,StopToTermTransient0,TerminationV,TerminationHold);
					
					if(MeasEnable == 1)
					{
						SetSweepMeasEvent(PatternN,EventN,SweepOrigin,StepNum0,MeasDelay0,AveragingTime0,StepDelay0,RawData);
						MeasOrigin = SweepOrigin;
					}
				}

				if(EnableDualSweep == 1)
				{
					// In dual-sweep mode, forward and reverse patterns are built under "Fwd" and
					// "Rev" prefixed names and then merged into PatternName. Those prefixed names
					// must not already be in use.
					FwdPatternN = "Fwd" + PatternName;
					FwdEventN = "Fwd" + MeasEventName;
					Initial_V = InitV;
					InitialHold = InitHold;
					InitialToStartTransient = InitToStartTransient;
					StartV0 = StartV;
					StopV0 = StopV;
					StepNum0 = StepNum;
					Rise = StepRise;
					Dwell = MeasDelay+AveragingTime+StepDelay-StepRise; 
					StepDelay0 = StepDelay;
					// The forward half ends at StopV with no termination ramp or hold, so the
					// reverse half can start from the same level without a jump.
					TerminationV = StopV;
					TerminationHold = 0.0;
					StopToTermTransient0 = 0.0;
					if(OutputSequenceDelay >= 0.0)
					{
						InitialHold = InitHold;
						Start_Hold = OutputSequenceDelay + Hold;
						SweepOrigin = (InitHold+InitToStartTransient+OutputSequenceDelay+Hold);
						HoldTermination = 0.0;
					}
					else
					{
						InitialHold = (InitHold+ -1.0*OutputSequenceDelay);
						Start_Hold = Hold;
						SweepOrigin = (InitHold+InitToStartTransient-OutputSequenceDelay+Hold);
						HoldTermination = 0.0;
					}
					MeasDelay0 = MeasDelay;
					AveragingTime0 = AveragingTime;
					CreateStairecaseSweepWaveform(FwdPatternN,Initial_V,InitialHold,InitialToStartTransient,Start_Hold,StartV0,StopV0,StepNum0,
						Rise,Dwell,HoldTermination,StopToTermTransient0,TerminationV,TerminationHold);

					if(MeasEnable == 1)
					{
						SetSweepMeasEvent(FwdPatternN,FwdEventN,SweepOrigin,StepNum0,MeasDelay0,AveragingTime0,StepDelay0,RawData);
						// MeasOrigin reports only the forward sweep's origin. The reverse origin
						// is relative to the start of its own pattern.
						MeasOrigin = SweepOrigin;
					}

					RevPatternN = "Rev" + PatternName;
					RevEventN = "Rev" + MeasEventName;
					// The reverse half starts at StopV with no initial hold or transition and
					// sweeps from StopV back to StartV. DualSweepDelay is its first-step hold.
					Initial_V = StopV;
					InitialHold = 0.0;
					InitialToStartTransient = 0.0;
					StartV0 = StopV;
					StopV0 = StartV;
					StepNum0 = StepNum;
					Rise = StepRise;
					Dwell = MeasDelay+AveragingTime+StepDelay-StepRise; 
					StepDelay0 = StepDelay;
					TerminationV = TermV;
					TerminationHold = TermHold;
					StopToTermTransient0 = StopToTermTransient;
					if(OutputSequenceDelay >= 0.0)
					{
						InitialHold = 0.0;
						Start_Hold = DualSweepDelay;
						HoldTermination = TerminationDelay+OutputSequenceDelay;
						TerminationHold = TermHold;
					}
					else
					{
						InitialHold = 0.0;
						Start_Hold = DualSweepDelay;
						HoldTermination = TerminationDelay;
						TerminationHold = TermHold -1.0*OutputSequenceDelay;
					}
					// The reverse origin is measured from the start of the Rev pattern, which is
					// why it is just DualSweepDelay.
					SweepOrigin = (DualSweepDelay);
					MeasDelay0 = MeasDelay;
					AveragingTime0 = AveragingTime;
					CreateStairecaseSweepWaveform(RevPatternN,Initial_V,InitialHold,InitialToStartTransient,Start_Hold,StartV0,StopV0,StepNum0,
						Rise,Dwell,HoldTermination,StopToTermTransient0,TerminationV,TerminationHold);

					if(MeasEnable == 1)
					{
						SetSweepMeasEvent(RevPatternN,RevEventN,SweepOrigin,StepNum0,MeasDelay0,AveragingTime0,StepDelay0,RawData);
					}

					// Merging joins Rev after Fwd into PatternName.
					Status = WGFMU.createMergedPattern(PatternName,FwdPatternN,RevPatternN,WGFMU.WGFMU_AXIS_TIME);
					if(Status != 0) 
					{
						throw new WGFMULibException(Status,"");
					}
				}
			}
			catch (WGFMULibException err)
			{
				if(err.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}
				else
				{
					ErrMsg = new System.Text.StringBuilder();
					ErrMsg.Append(":" + err.Message);
				}
				ErrMsg.Insert(0,StrFunctionName + ":");
				Close();
				throw new WGFMULibException(err.StatusCode,ErrMsg.ToString());
			}
			catch (System.Exception err) 
			{
				Close();
				ErrMsg = new System.Text.StringBuilder(StrFunctionName + " : " + err.GetType().FullName + " : " + err.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR , ErrMsg.ToString());
			}
		}
	}
}
