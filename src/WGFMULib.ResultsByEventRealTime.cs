using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WGFMU_SAMPLE_Lib;

namespace WGFMU_SAMPLE_Lib
{
	/// <summary>
	/// WGFMU Measurement function
	/// </summary>
	///
	/// <remarks>
	/// <para>This class supplies functions for measurement using the WGFMU module.</para><br>
	/// <para>Details on each function are recorded below.</para>
	/// <para>When errors occur in these functions, the "Catch" statement with the argument of WGFMULibException is run.</para>
	/// <para>By catching an Exception together with WGFMULibException in a program configuration, eliminate each error type.</para>
	/// </remarks>
	public partial class WGFMULib
	{
		// Retrieve Measured Results ----------------

		/// <summary>
		/// Retrieve measured data (by Event)
		/// </summary>
		/// <remarks>
		/// <para>Call this method after the WGFMUlib.WGFMUexecute method.</para><br>
		/// <para>This method acquires all data during a measurement by events.</para><br>
		/// <para>This method acquires real-time data.</para><br>
		/// <para>The measurement process while this method is prepared.</para>
		/// <para>When the WGFMULib.WGFMUabort method is executed, the process is forcibly stopped.</para>
		/// </remarks>
		/// <param name="ChList">	Output Channel List</param>
		/// <param name="FileName">		File to save the measured results</param>
		/// <returns>	None</returns>
		/// <example>
		///  A example to acquire data between the measurement event by the real time:<br>
		///      <code>
		///			  WGFMUlib.NBTIRetrieveResultsByEventRealTtime(ref ChList,FileName);<br>
		///     </code>
		/// </example>
		/// <seealso cref="WGFMU_SAMPLE_Lib.WGFMULib.WGFMUabort"/>
		/// <exception cref="WGFMULibException">Each WGFMU error</exception>
		/// <exception cref="Exception">General error</exception>
		/// <history>2004/05/17 New creation<br></history>
		public void NBTIRetrieveResultsByEventRealTtime(ref int[] ChList, string FileName)
		{
			int	   ret;
			string FuncName = "NBTIRetrieveResultsByEventRealTime";
			WGFMU_PROGRESS	Progress = new WGFMU_PROGRESS();
	
			//Setting output display 
			DATAVIEW[]	Disp = new DATAVIEW[ChList.Length];
	
			bool loop_end;				//Flag to finish acquisition loop
			int p,q,r;					//Variable of the loop
			string Suffix;
			string dir,name,type;
			int MeasureTimeNum = 0;
			
			int MaxEventNum = 0;
			int[]	MaxSizeCh = new int [ChList.Length];
			int[]	EventNum = new int [ChList.Length];
			string[][]	PatternName, EventLabel;
			int[][]	Cycles, Sizes;
			double[][]	Loops;
			int[][]	Counts;
			int[][]	Offsets;
			string[][]	ResultsFilename = new string [ChList.Length][];
			double[][][]	MeasureValue = new double [ChList.Length][][];
			double[][][]	MeasureTimeS = new double [ChList.Length][][];
			double[][]	MeasureTimeEach = new double [ChList.Length] [];
	
			System.IO.FileInfo f;

	
			int		ExecuteStatus;
			double	ExecutionElapsedTime;
			double	ExpectedExecTime;
			
			int CompleteCount;
			int[]	CompleteFlag	=new int[ChList.Length];
			int[]	MeasuredSize;
			int[]	TotalSize;
			int[]	EventSize;
			int[]	ValidSampleNum;
	
			int     DataNum;
	
			try
			{
				//Separate an original file name
				f = new System.IO.FileInfo(FileName);
				dir = f.DirectoryName;
				name = f.Name;
				type = f.Extension;
				// Removes the extension so each event file can be named
				// name_label_accuracy_time_count_channel.ext. Example: "C:\r\out.csv" gives dir
				// "C:\r", name "out", type ".csv".
				name = name.Remove(name.Length - type.Length);

				//Acquire Event setting information
				GetEventsInfo(ref ChList,out PatternName, out EventLabel, out Cycles, out Loops, out Counts, out Offsets, out Sizes);
		
				//Generate an instance of the result display window
				//Calculate a value

				for(p=0;p<ChList.Length;p++){
					//Set the number of the output data columns in the result displaying window and allocate a result save file name
					Disp[p] = new DATAVIEW();
					// Each channel holds one slot per event; a channel with no events gets
					// zero-length arrays here and is marked complete in the polling loop.
					MeasureValue[p] = new double [PatternName[p].Length][];
					MeasureTimeS[p] = new double [PatternName[p].Length][];
					ResultsFilename[p] = new string [PatternName[p].Length];
					for(q=0;q<PatternName[p].Length;q++)
					{
						//Get the max value of the event number
						if(MaxEventNum < PatternName[p].Length)
							MaxEventNum = PatternName[p].Length;
						//Get the max value of the number of valid data
						if(MaxSizeCh[p] < Sizes[p][q])
							MaxSizeCh[p] = Sizes[p][q];
						//Allocate the measurement time memory
						MeasureValue[p][q] = new double[Sizes[p][q]];
						MeasureTimeS[p][q] = new double[Sizes[p][q]];
					}

					// MeasureTimeEach holds the sample times of the channel's first pattern and is
					// sized to the largest event size of the channel, so every grid row below can
					// take a time label.
					MeasureTimeEach[p] = new double[MaxSizeCh[p]];
					EventNum[p] = PatternName[p].Length;
					Disp[p].dataGridViewResult.ColumnCount = EventNum[p];
					// One row more than the largest sample count, because row 0 holds each event's
					// start time and samples begin at row 1.
					Disp[p].dataGridViewResult.RowCount = MaxSizeCh[p] + 1;
					//Set display window title
					Disp[p].Text="Channel "+ChList[p];
					//Set the number of the measurement conditions at the measurement window column title and the save file name
					for(q=0;q<PatternName[p].Length;q++)
					{
						// Sorting stays off so row order always matches sample order and row 0
						// stays the start-time row.
						Disp[p].dataGridViewResult.Columns[q].SortMode = DataGridViewColumnSortMode.NotSortable;
						Suffix = "_"+Cycles[p][q]+"_"+Loops[p][q]+"_"+Counts[p][q];	
						ResultsFilename[p][q] = 
							dir + "\\" +
							name + "_" + EventLabel[p][q].Trim() + Suffix + "_" + ChList[p] + type;
						Suffix = ":"+Cycles[p][q]+":"+Loops[p][q]+":"+Counts[p][q];
						Disp[p].dataGridViewResult.Columns[q].HeaderText = EventLabel[p][q].Trim()+Suffix+" Value";
					}
					//Preparing the timing display area by events title
					Disp[p].dataGridViewResult.Rows[0].HeaderCell.Value="Time (s)";
					// Reads the sample times of event 0 only; every column shares these row
					// labels, so the shown times are offsets that hold for the first pattern.
					MeasureTimeNum = (PatternName[p].Length > 0) ? MeasureTimeS[p][0].Length : 0;
					// Skips the instrument call when there is no event 0; MeasureTimeEach then
					// stays empty.
					if(MeasureTimeNum != 0)
						ret = WGFMU.getPatternMeasureTimes(PatternName[p][0], 0, ref MeasureTimeNum, MeasureTimeEach[p]);
					for(q=0;q<MaxSizeCh[p];q++)
					{
						// Row q+1 is labelled with the q-th sample time of the first pattern, so
						// labels run one row below their index.
						Disp[p].dataGridViewResult.Rows[q+1].HeaderCell.Value=DoubleToTrimedString(MeasureTimeEach[p][q]);
					}
					//Show the result display window
					Disp[p].Show();
				}
				//Check an execution status
				ExecuteStatus = 0;
				ExecutionElapsedTime = 0;
				ExpectedExecTime = 0;
				ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
				if(ret < 0)
					throw new WGFMULibException(ret,"");
				#region // Log information 
				Progress.ElapsedTime = ExecutionElapsedTime;
				Progress.ExpectedExcecutionTime = ExpectedExecTime;
				Progress.Show();
				#endregion 
				#region // Aquisition data acquisition setting parameters 
				loop_end = false;
				EventSize = new int[ChList.Length];
				ValidSampleNum = new int[ChList.Length];
				MeasuredSize = new int[ChList.Length];
				TotalSize = new int[ChList.Length];
				DataNum = 0;
				//Loop until complete to acquire
				ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
				if(ret < 0)
					throw new WGFMULibException(ret,"");
				Progress.ElapsedTime = ExecutionElapsedTime;
				Progress.ExpectedExcecutionTime = ExpectedExecTime;
				Progress.Show();
				#endregion 
				// Events are read one after another: the inner loop polls until every channel has
				// all samples of event q, then the counters are reset for event q+1.
				for(q=0;q<MaxEventNum;q++){
					ExecuteStatus = 0;
					while(!loop_end)
					{
						//Standby for 0.1 seconds for measuring condition reporting
						System.Threading.Thread.Sleep(100);

						//Check an execution status (Check)
						ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
						// Any negative status from the instrument leaves the loop through the
						// catch block, which reads the instrument's error text.
						if (ret < 0) throw new WGFMULibException(ret,"");
						//Notice the measurement completion for Progress
						#region  //Log information 
		
						Progress.ElapsedTime = ExecutionElapsedTime;
						Progress.ExpectedExcecutionTime = ExpectedExecTime;
						// Pumps the message queue so the grids redraw and the Progress abort
						// button can be clicked during this blocking loop.
						System.Windows.Forms.Application.DoEvents();
						#endregion 

						//Loop in order to finish aqcuisition within a general running
						for(p=0;p<ChList.Length;p++){
							//Get the number of the specified channel's measured data recording
							if(q < PatternName[p].Length){
								// The number of samples expected from this channel for event q;
								// reading stops once this many are in.
								EventSize[p] = Sizes[p][q];
								// Set to zero on every poll, so each poll reads the event again
								// from its first sample.
								ValidSampleNum[p]=0;
								ret = WGFMU.getMeasureValueSize(ChList[p],ref MeasuredSize[p],ref TotalSize[p]);
								if(ret < 0)
									throw new WGFMULibException(ret,"");
								// The size reported by the instrument counts from the start of the
								// whole channel; subtracting the event's first index gives the
								// count that belongs to event q. Example: 130 stored, event starts
								// at 100, size 50, gives 30 samples to read now.
								MeasuredSize[p] -= Offsets[p][q];
								// Clamped to 0..EventSize so that data of earlier events gives
								// no negative count and data of later events is not read into this
								// event's arrays.
								if(MeasuredSize[p] < 0)
									MeasuredSize[p] = 0;
								if(MeasuredSize[p] > EventSize[p] )
									MeasuredSize[p] = EventSize[p] ;
								DataNum=MeasuredSize[p]-ValidSampleNum[p];
								//Saving data process (if there is data)
								if(DataNum > 0){
									//Retrieve a measured result from the specified channel
									for(r=0;r<DataNum;r++){
										// The index asked of the instrument is absolute (event
										// start plus offset), while the local array index is
										// relative to the event.
										ret = WGFMU.getMeasureValue(ChList[p],Offsets[p][q]+r+ValidSampleNum[p],
											ref MeasureTimeS[p][q][r+ValidSampleNum[p]],
											ref MeasureValue[p][q][r+ValidSampleNum[p]]);
										if(ret < 0)
											throw new WGFMULibException(ret,"");
									}
									//Preparing the measured result display window
									for(r=0;r<DataNum;r++){
										//Show the start time of the event in the first row
										if(r == 0)
											Disp[p].dataGridViewResult[q,0].Value = DoubleToTrimedString(MeasureTimeS[p][q][0] - MeasureTimeEach[p][0]);
										// Sample r goes to row r+1, under the start-time row.
										Disp[p].dataGridViewResult[q,ValidSampleNum[p] + r + 1].Value = DoubleToTrimedString(MeasureValue[p][q][ValidSampleNum[p] + r]);
									}
									//Write a file
									UpdateChannelResultsFile(ResultsFilename[p][q],ValidSampleNum[p], DataNum, ref MeasureTimeS[p][q], ref MeasureValue[p][q]);
									//Update the number of the measurement event and the measurement point
									ValidSampleNum[p] = MeasuredSize[p];
									DataNum = 0;
									if(ValidSampleNum[p] == EventSize[p])
									{
										CompleteFlag[p]=1;
									}else
									{
										// This branch is only reached for channels with events, so
										// here the flag always ends at 0.
										if(PatternName[p].Length == 0)
										{
											CompleteFlag[p]=1;
										}else
										{
											CompleteFlag[p]=0;
										}
									}
								}
							}else{
								// A channel without event q never holds up the completion count.
								CompleteFlag[p]=1;
							}
						}
						//Calculate a number of the measurement completion channel
						CompleteCount=0;
						for(r=0;r<ChList.Length;r++){
							CompleteCount=CompleteCount+CompleteFlag[r];
						}
						if(CompleteCount == ChList.Length){
							loop_end=true;
						}
						// On abort, the instrument is stopped and the retrieval ends; the files of
						// the samples read so far stay.
						if(Progress.AbortStatus == 1){
							Progress.Close();
							ret = WGFMU.abort();
							if(ret < 0)
								throw new WGFMULibException(ret,"");
							return;
						}
					}
					//Initialize a measured result flag of the measurement item
					for(r=0;r<ChList.Length;r++){
						ValidSampleNum[r]=0;
						CompleteFlag[r]=0;
					}
					loop_end = false;
				}
				// The summary file is written only after every event loop has ended.
				Progress.Close();
				//Save result
				NBTISaveResultsToFileByEvent(FileName,ref ChList, ref MeasureTimeEach, ref PatternName, ref EventLabel, ref Cycles, ref Loops, ref Counts, ref Sizes, ref MeasureTimeS, ref MeasureValue);
			}

			#region exception
			catch (WGFMULibException e)
			{
				// An empty message means the exception came from a status code inside this method,
				// so the detail text is read from the instrument; otherwise the message already
				// passed up from a nested call is kept.
				if(e.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					// The extra char leaves room for the string terminator the native call writes.
					ErrMsg = new StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}else{
					ErrMsg = new StringBuilder();
					ErrMsg.Append(":"+e.Message);
				}
				// Adds this function's name to the front of the message, building a call path as
				// the error travels up.
				ErrMsg.Insert(0,FuncName+":");
				Progress.Close();
				Close();
				throw new WGFMULibException(e.StatusCode,ErrMsg.ToString());
			}
			catch(Exception e) 
			{
				//Process possible exception errors other than WGFMULibException exception errors
				Progress.Close();
				Close();
				ErrMsg = new StringBuilder(FuncName + " : " + e.GetType().FullName + " : " +  e.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
			}
			#endregion
		}//End of NBTIRetrieveResultsByEventRealTtime Function
////////////////////////////////
		public void RetrieveResultsByEventRealTtime(ref int[] ChList,string FileName)
		{
			int			ret;
			string		FuncName = "RetrieveResultsByEventRealTime";
			WGFMU_PROGRESS	Progress = new WGFMU_PROGRESS();
	
			//Setting output display 
			DATAVIEW[]	Disp = new DATAVIEW[ChList.Length];
	
			bool loop_end;				//Flag to finish acquisition loop
			int p,q,r;					//Variable of the loop
			string Suffix;
			string dir,name,type;
	
			int MaxEventNum = 0;
			int[]	MaxSizeCh = new int [ChList.Length];
			int[]	EventNum = new int [ChList.Length];
			string[][]	PatternName, EventLabel;
			int[][]	Cycles, Sizes;
			double[][]	Loops;
			int[][]	Counts;
			int[][]	Offsets;
			string[][]	ResultsFilename = new string [ChList.Length][];
			double[][][]	MeasureValue = new double [ChList.Length][][];
			double[][][]	MeasureTimeS = new double [ChList.Length][][];
	
			System.IO.FileInfo f;
	
			int		ExecuteStatus;
			double	ExecutionElapsedTime;
			double	ExpectedExecTime;
			
			int CompleteCount;
			int[]	CompleteFlag	=new int[ChList.Length];
			int[]	MeasuredSize;
			int[]	TotalSize;
			int[]	EventSize;
			int[]	ValidSampleNum;
	
			int     DataNum;
	
			try
			{
				//Separate an original file name
				f = new System.IO.FileInfo(FileName);
				dir = f.DirectoryName;
				name = f.Name;
				type = f.Extension;
				name = name.Remove(name.Length - type.Length);

				//Acquire Event setting information
				GetEventsInfo(ref ChList,out PatternName, out EventLabel, out Cycles, out Loops, out Counts, out Offsets, out Sizes);
		
				//Generate an instance of the result display window
				//Calculate a value

				for(p=0;p<ChList.Length;p++){
					//Set the number of the output data columns in the result displaying window and allocate a result save file name
					Disp[p] = new DATAVIEW();
					MeasureValue[p] = new double [PatternName[p].Length][];
					MeasureTimeS[p] = new double [PatternName[p].Length][];
					ResultsFilename[p] = new string [PatternName[p].Length];
					for(q=0;q<PatternName[p].Length;q++)
					{
						//Get the max value of the event number
						if(MaxEventNum < PatternName[p].Length)
							MaxEventNum = PatternName[p].Length;
						//Get the max value of the number of valid data
						if(MaxSizeCh[p] < Sizes[p][q])
							MaxSizeCh[p] = Sizes[p][q];
						//Allocate the measurement time memory
						MeasureValue[p][q] = new double[Sizes[p][q]];
						MeasureTimeS[p][q] = new double[Sizes[p][q]];
					}
					// Two columns per event: column 2q for time and 2q+1 for value.
					EventNum[p] = PatternName[p].Length*2;
					Disp[p].dataGridViewResult.ColumnCount = EventNum[p];
					// No extra row here, since the time of each sample sits in its own column
					// rather than in the row header.
					Disp[p].dataGridViewResult.RowCount = MaxSizeCh[p];
					//Set display window title
					Disp[p].Text="Channel "+ChList[p];
					//Set the number of the measurement conditions at the measurement window column title and the save file name
					for(q=0;q<PatternName[p].Length;q++)
					{
						Suffix = "_"+Cycles[p][q]+"_"+Loops[p][q]+"_"+Counts[p][q];	
						ResultsFilename[p][q] = 
							dir + "\\" +
							name + "_" + EventLabel[p][q].Trim() + Suffix + "_" + ChList[p] + type;
						Suffix = ":"+Cycles[p][q]+":"+Loops[p][q]+":"+Counts[p][q];
						Disp[p].dataGridViewResult.Columns[q*2].HeaderText = EventLabel[p][q].Trim()+Suffix+" Time(s)";
						Disp[p].dataGridViewResult.Columns[q*2+1].HeaderText = EventLabel[p][q].Trim()+Suffix+" Value";
					}
					//Preparing the timing display area by events title
					for(q=0;q<MaxSizeCh[p];q++)
					{
						Disp[p].dataGridViewResult.Rows[q].HeaderCell.Value=q.ToString();
					}
					//Show the result display window
					Disp[p].Show();
				}
				//Check an execution status
				ExecuteStatus = 0;
				ExecutionElapsedTime = 0;
				ExpectedExecTime = 0;
				ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
				if(ret < 0)
					throw new WGFMULibException(ret,"");
				#region // Log information
				Progress.ElapsedTime = ExecutionElapsedTime;
				Progress.ExpectedExcecutionTime = ExpectedExecTime;
				Progress.Show();

				#endregion
    			#region // Aquisition data acquisition setting parameters 
				loop_end = false;
				EventSize = new int[ChList.Length];
				ValidSampleNum = new int[ChList.Length];
				MeasuredSize = new int[ChList.Length];
				TotalSize = new int[ChList.Length];
				DataNum = 0;

				#endregion 

				//Loop until complete to acquire
				ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
				if(ret < 0)
					throw new WGFMULibException(ret,"");
				Progress.ElapsedTime = ExecutionElapsedTime;
				Progress.ExpectedExcecutionTime = ExpectedExecTime;
				Progress.Show();

				#region // Loop of aquisition timing acquisition loop by events 
				// Polls event by event, with the same completion, abort and reset rules as the
				// method above.
				for(q=0;q<MaxEventNum;q++){
					ExecuteStatus = 0;
					while(!loop_end)
					{
						//Standby for 0.1 seconds for measuring condition reporting
						System.Threading.Thread.Sleep(100);

						//Check an execution status (Check)
						ret = WGFMU.getStatus(ref ExecuteStatus, ref ExecutionElapsedTime, ref ExpectedExecTime);
						if (ret < 0) throw new WGFMULibException(ret,"");
						//Notice the measurement completion for Progress
						#region  //Log information
						Progress.ElapsedTime = ExecutionElapsedTime;
						Progress.ExpectedExcecutionTime = ExpectedExecTime;
						System.Windows.Forms.Application.DoEvents();
						#endregion 

						//Loop in order to finish aqcuisition within a general running
						for(p=0;p<ChList.Length;p++){
							//Get the number of the specified channel's measured data recording
							if(q < PatternName[p].Length){
								EventSize[p] = Sizes[p][q];
								ValidSampleNum[p]=0;
								ret = WGFMU.getMeasureValueSize(ChList[p],ref MeasuredSize[p],ref TotalSize[p]);
								if(ret < 0)
									throw new WGFMULibException(ret,"");
								// Turns the channel-wide count into a count for event q, clamped
								// to 0..the event size just below.
								MeasuredSize[p] -= Offsets[p][q];
								if(MeasuredSize[p] < 0)
									MeasuredSize[p] = 0;
								if(MeasuredSize[p] > EventSize[p] )
									MeasuredSize[p] = EventSize[p] ;
								DataNum=MeasuredSize[p]-ValidSampleNum[p];
								//Saving data process (if there is data)
								if(DataNum > 0){
									//Retrieve a measured result from the specified channel
									for(r=0;r<DataNum;r++){
										ret = WGFMU.getMeasureValue(ChList[p],Offsets[p][q]+r+ValidSampleNum[p],
											ref MeasureTimeS[p][q][r+ValidSampleNum[p]],
											ref MeasureValue[p][q][r+ValidSampleNum[p]]);
										if(ret < 0)
											throw new WGFMULibException(ret,"");
									}
									//Preparing the measured result display window
									for(r=0;r<DataNum;r++){
										// Time and value go to the same row in the event's column
										// pair.
										Disp[p].dataGridViewResult[q*2,ValidSampleNum[p] + r].Value = DoubleToTrimedString(MeasureTimeS[p][q][r+ValidSampleNum[p]]);
										Disp[p].dataGridViewResult[q*2+1,ValidSampleNum[p] + r].Value = DoubleToTrimedString(MeasureValue[p][q][r+ValidSampleNum[p]]);
						
									}
									//Write a file
									UpdateChannelResultsFile(ResultsFilename[p][q],ValidSampleNum[p], DataNum, ref MeasureTimeS[p][q], ref MeasureValue[p][q]);
									//Update the number of the measurement event and the measurement point
									ValidSampleNum[p] = MeasuredSize[p];
									DataNum = 0;
									if(ValidSampleNum[p] == EventSize[p])
									{
										CompleteFlag[p]=1;
									}else
									{
										if(PatternName[p].Length == 0)
										{
											CompleteFlag[p]=1;
										}else
										{
											CompleteFlag[p]=0;
										}
									}
								}
							}else{
								CompleteFlag[p]=1;
							}
						}
						//Calculate a number of the measurement completion channel
						CompleteCount=0;
						for(r=0;r<ChList.Length;r++){
							CompleteCount=CompleteCount+CompleteFlag[r];
						}
						if(CompleteCount == ChList.Length){
							loop_end=true;
						}
						if(Progress.AbortStatus == 1){
							Progress.Close();
							ret = WGFMU.abort();
							if(ret < 0)
								throw new WGFMULibException(ret,"");
							return;
						}
					}
					//Initialize a measured result flag of the measurement item
					for(r=0;r<ChList.Length;r++){
						ValidSampleNum[r]=0;
						CompleteFlag[r]=0;
					}
					loop_end = false;
				}
				#endregion 

				Progress.Close();
				//Save result
				SaveResultsToFileByEvent(FileName,ref ChList, ref PatternName, ref EventLabel, ref Cycles, ref Loops, ref Counts, ref Sizes, ref MeasureTimeS, ref MeasureValue);
			}

			#region exception
			catch (WGFMULibException e)
			{
				if(e.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}else{
					ErrMsg = new StringBuilder();
					ErrMsg.Append(":"+e.Message);
				}
				ErrMsg.Insert(0,FuncName+":");
				Progress.Close();
				Close();
				throw new WGFMULibException(e.StatusCode,ErrMsg.ToString());
			}
			catch(Exception e) 
			{
				//Process possible exception errors other than WGFMULibException exception errors
				Progress.Close();
				Close();
				ErrMsg = new StringBuilder(FuncName + " : " + e.GetType().FullName + " : " +  e.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
			}
			#endregion
		}//End of RetrieveResultsByEventRealTtime Function

		// Save result (for each pattern)
		private void SaveResultsToFileByPattern(string FileName, ref int[] ChannelList, ref string[][] PatternLabel, ref double[][][] MeasuredTime, ref double[][][] MeasuredValue)
		{
			//Result file open
			System.IO.FileStream f = new System.IO.FileStream(FileName,
				System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
			//StreamWriter class generation
			System.IO.StreamWriter	sw = new System.IO.StreamWriter(f);
			string FuncName = "SaveResultsToFileByPattern";	//For error statement

			int		ch, p, i;
			int		NumPattern = 0;							//Number of patterns
			int		NumData = 0;						//Valid data number

			try
			{
				//Valid pattern number serch
				for(ch=0;ch<ChannelList.Length;ch++){
					// NumPattern and NumData are the largest counts over all channels, so the
					// table is wide and tall enough for the biggest channel.
					if(NumPattern < PatternLabel[ch].Length)
						NumPattern = PatternLabel[ch].Length;
					for(p=0;p<PatternLabel[ch].Length;p++){
						if(NumData < MeasuredTime[ch][p].Length)
							NumData = MeasuredTime[ch][p].Length;
					}
				}
				//Label write
				//Start Label write 
					sw.WriteLine("<Results>");
				for(ch=0;ch<ChannelList.Length;ch++){
					// Loops up to the largest pattern count of any channel; a channel writes only
					// the patterns it has.
					for(p=0;p<NumPattern;p++){
						//Label Write (measured time, value)
						if(p < PatternLabel[ch].Length)
						{
							sw.Write(PatternLabel[ch][p] + " Time [s]");
							sw.Write(",");
							sw.Write(PatternLabel[ch][p] + " Value");
							sw.Write(",");
						}
					}
				}
				sw.WriteLine("");
				//Data Write
				for(i=0;i<NumData;i++){
					for(ch=0;ch<ChannelList.Length;ch++){
						for(p=0;p<NumPattern;p++){
							//The file write (channel, measured time, value)
							if(p < PatternLabel[ch].Length)
							{
								// Patterns with fewer samples are padded with empty cells so that
								// the columns stay lined up.
								if(i < MeasuredTime[ch][p].Length){
									sw.Write(DoubleToTrimedString(MeasuredTime[ch][p][i]));
									sw.Write(",");
									sw.Write(DoubleToTrimedString(MeasuredValue[ch][p][i]));
									sw.Write(",");
								}
							else{
									sw.Write(",");
									sw.Write(",");
								}
							}
						}
					}
					// Every row, the header too, ends with a trailing comma.
					sw.WriteLine("");
				}
				//End Label Write
				sw.WriteLine("</Results>");
				//Close the result file
				sw.Close();
				f.Close();
			}
			#region exception
			catch (WGFMULibException e)
			{
				if(e.Message == "")
				{
					WGFMU.getErrorSize(ref ErrMsgSize);
					ErrMsg = new StringBuilder(ErrMsgSize + 1);
					WGFMU.getError(ErrMsg, ref ErrMsgSize);
				}else{
					ErrMsg = new StringBuilder();
					ErrMsg.Append(":"+e.Message);
				}
				ErrMsg.Insert(0,FuncName+":");
				Close();
				throw new WGFMULibException(e.StatusCode,ErrMsg.ToString());
			}
			catch(Exception e) 
			{
				//Process possible exception errors other than WGFMULibException exception errors
				Close();
				ErrMsg = new StringBuilder(FuncName + " : " + e.GetType().FullName + " : " +  e.Message);
				throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
			}
			finally
			{
				sw.Close();
			}
			#endregion
		}
	}
}
