/*
 * Reads measurement results from WGFMU channels, shows them in DATAVIEW grid windows and a
 * WGFMU_PROGRESS window, and writes them to CSV files. RetrieveResultsByChannelRealTime polls the
 * run every 500 ms and copies newly available points of each channel, one at a time, into buffers
 * and per-channel files. RetrieveResults waits for the whole run to finish and then reads each
 * channel in one call. RetrieveResultsByEvent first calls GetEventsInfo to get per-channel event
 * descriptors as [channel][event] arrays. It then waits for each event, reads that event's block
 * of points, writes one file per event, and ends by appending a combined <Results> table through
 * SaveResultsToFileByEvent. Every method turns a failed WGFMU status into a WGFMULibException
 * whose message is built in the shared ErrMsg and ErrMsgSize fields, prefixed with the function
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;    


namespace WGFMU_SAMPLE_Lib
{

    public partial class WGFMULib
    {
        /// <summary>
        /// Reads each channel's new points while the run is still in progress. For every channel in
        /// ChannelList it fills Time and Value buffers sized from getMeasureTimeSize and appends
        /// new points to a per-channel CSV named after FileName. It shows the points in a grid when
        /// no channel exceeds 20000 points. At the end it passes everything read to
        /// AddResultstoTestResultFile together with FileName.
        /// </summary>
        public void RetrieveResultsByChannelRealTime(ref int[] ChannelList, string FileName)
        {
            int Status = 0;
            string FunctionName = "RetrieveResultsByChannelRealTime";
            WGFMU_PROGRESS Progress = new WGFMU_PROGRESS();
            int i,j;
            // Position i of every array declared here belongs to channel ChannelList[i].
            int[] TimeDataSize = new int[ChannelList.Length];
            double[][] Time = new double[ChannelList.Length][];
            double[][] Value = new double[ChannelList.Length][];
            // ValueIndex[i] is the next buffer slot to fill for channel i; reads always start
            // there, so Time[i] and Value[i] hold the points in acquisition order with no gaps.
            int[] ValueIndex = new int[ChannelList.Length];

            // Status_Flag[i] becomes 1 once channel i has nothing more to read, either because it
            // has no data at all or because every point has been retrieved; the flags are summed
            // to decide when polling may stop.
            int[] Status_Flag = new int[ChannelList.Length];

            // FirstNewIndex[i] marks where the batch read in the current pass starts, so only that
            // batch is handed to the file and the grid.
            int[] FirstNewIndex = new int[ChannelList.Length];
            int[] RetriveNum = new int[ChannelList.Length];
            // PreDataNum[i] is the number of points new in this pass.
            int[] PreDataNum = new int[ChannelList.Length];
            string[] FilenameCh = new string[ChannelList.Length];
            int[] DataNum = new int[ChannelList.Length];

            int MeasurementStatus, TotalDataNum;
            double ElapsedTime, ExpectedExcecutionTime;
            int checkCount, PollInterval;
            string strDirectoryName, strFileName;
            string[] s;
            DATAVIEW[] DataView = new DATAVIEW[ChannelList.Length];
            int MaxSize = 0;

            // Per-channel file names use the directory of FileName and the part of its name before
            // the first dot; for example run.v2.csv in directory D gives D\run_Channel101.csv for
            // channel 101.
            System.IO.FileInfo fi = new System.IO.FileInfo(FileName);
            strDirectoryName = fi.DirectoryName;
            strFileName = fi.Name;
            s = strFileName.Split('.');

            //create each channel file and closed temporarily
            for (i = 0; i < ChannelList.Length; i++)
            {
                Status_Flag[i] = 0;
                ValueIndex[i] = 0;
                RetriveNum[i] = 0;
                FirstNewIndex[i] = 0;
                PreDataNum[i] = 0;
                FilenameCh[i] = strDirectoryName + @"\" + s[0] + "_Channel" + ChannelList[i].ToString() + ".csv";
                DataNum[i] = 0;
            }

            // checkCount is used as a yes/no value: 1 means every channel's Status_Flag is set, 0
            // means at least one is not.
            checkCount = 0;                //カウンター
            // PollInterval is the Thread.Sleep delay in milliseconds between polling passes.
            PollInterval = 500;                 //カウンター最大値。この値の分でウェイト
           


            try
            {
                //get data buffer for memory retriving data and create the datagridview for realtime display
                for (i = 0; i < ChannelList.Length; i++)
                {
                    // Each channel's buffers get the full size the driver reports for it, so later
                    // single-point reads can be stored at their own index.
                    Status = WGFMU.getMeasureTimeSize(ChannelList[i], ref TimeDataSize[i]);
                    if (Status < 0)
                    {
                        throw new WGFMULibException(Status, "");
                    }
                    Time[i] = new double[TimeDataSize[i]];
                    Value[i] = new double[TimeDataSize[i]];
                    // MaxSize tracks the largest channel and decides whether grids are used at
                    // all.
                    if (MaxSize < TimeDataSize[i])
                    {
                        MaxSize = TimeDataSize[i];
                    }
                    DataView[i] = new DATAVIEW();
                    // Each channel grid has two columns: time and value.
                    DataView[i].dataGridViewResult.ColumnCount = 2; //一行2列
                }
                // Grids are filled only when the largest channel has at most 20000 points. Above
                // that limit no grid window is shown, and the same test skips
                // AddDataToDatagridView in the loop below, so the data goes only to files.
                if (MaxSize <= 20000)
                {
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        // Channels reporting zero points get no window.
                        if (TimeDataSize[i] != 0)
                        {
                            DataView[i].dataGridViewResult.Columns[0].HeaderText = ChannelList[i].ToString() + " " + "Time (s)";
                            DataView[i].dataGridViewResult.Columns[1].HeaderText = ChannelList[i].ToString() + " " + "Value";
                            // RowCount is MaxSize for every shown grid, so a channel with fewer
                            // points has empty trailing rows; only its own rows receive row
                            // numbers.
                            DataView[i].dataGridViewResult.RowCount = MaxSize;

                            for (j = 0; j < TimeDataSize[i]; j++)
                            {
                                DataView[i].dataGridViewResult.Rows[j].HeaderCell.Value = j.ToString();
                            }
                            DataView[i].Show();
                        }
                    }
                }
                // Lets the newly shown windows paint before the first status query.
                Application.DoEvents();

                checkCount = 0;
                MeasurementStatus = 0;
                ElapsedTime = 0; ExpectedExcecutionTime = 0;

                // This first getStatus supplies the elapsed and expected times shown when the
                // progress window opens.
                Status = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref ExpectedExcecutionTime);
                if (Status < 0)
                {
                    throw new WGFMULibException(Status, "");
                }
                Progress.ElapsedTime = ElapsedTime;
                Progress.ExpectedExcecutionTime = ExpectedExcecutionTime;

                Progress.Show();
                // TotalDataNum is overwritten by getMeasureValueSize for each channel in turn.
                TotalDataNum = 0;
                // Polling ends only when all channels are flagged complete and the run status
                // equals WGFMU_STATUS_COMPLETED, or when the user aborts.
                while (checkCount != 1 || MeasurementStatus != WGFMU_STATUS_COMPLETED)
                {
                    // Each pass sleeps first, so results are checked at most once per PollInterval
                    // plus the time spent reading.
                    Thread.Sleep(PollInterval);
                    Status = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref ExpectedExcecutionTime);
                    
                    if (Status < 0)
                    {
                        throw new WGFMULibException(Status, "");
                    }

                    Progress.ElapsedTime = ElapsedTime;
                    // Lets the progress window handle input and redraw before its AbortStatus is
                    // read.
                    Application.DoEvents();
                    Application.DoEvents();

                    // On abort the window is closed and the measurement aborted. The break skips
                    // further reads, but AddResultstoTestResultFile still runs with whatever
                    // RetriveNum holds.
                    if (Progress.AbortStatus == 1)
                    {
                        Progress.Close();
                        Status = WGFMU.abort();
                        if (Status < 0)
                        {
                            throw new WGFMULibException(Status, "");
                        }
                        break;
                    }
                    // The completion test is rebuilt from the flags on every pass.
                    checkCount = 0;
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        // DataNum[i] receives how many points of the channel are available now,
                        // and TotalDataNum how many the channel produces in total.
                        Status = WGFMU.getMeasureValueSize(ChannelList[i], ref DataNum[i], ref TotalDataNum);

                        if (Status < 0)
                        {
                            throw new WGFMULibException(Status, "");
                        }
                        // A channel with no points in total is flagged done at once and never
                        // read.
                        if (TotalDataNum == 0)
                        {
                            Status_Flag[i] = 1;
                        }
                        else
                        {
                            // Reads only while points are still outstanding; once RetriveNum
                            // reaches TotalDataNum the channel is skipped on later passes.
                            if (RetriveNum[i] < TotalDataNum)
                            {

                                // Example: with DataNum 150 and 100 points already read, 50 new
                                // points are read, starting at buffer index 100.
                                PreDataNum[i] = DataNum[i] - RetriveNum[i];

                                //対象データとValueIndex                                                
                                FirstNewIndex[i] = ValueIndex[i];

                                // Points are fetched one at a time with getMeasureValue, and each
                                // is written straight into its slot of the channel buffer.
                                for (j = 0; j < PreDataNum[i]; j++)
                                {
                                    Status = WGFMU.getMeasureValue(ChannelList[i], ValueIndex[i], ref Time[i][ValueIndex[i]], ref Value[i][ValueIndex[i]]);
                                    if (Status < 0)
                                    {
                                        throw new WGFMULibException(Status, "");
                                    }
                                    ValueIndex[i] = ValueIndex[i] + 1;
                                }
                                // After each batch RetriveNum equals ValueIndex, so both count the
                                // points read so far.
                                RetriveNum[i] = ValueIndex[i];

                                // Example: TotalDataNum 1000 and three passes reading 400, 400 and
                                // 200 points leave RetriveNum at 1000 and flag the channel done.
                                if (RetriveNum[i] == TotalDataNum)
                                {
                                    Status_Flag[i] = 1;
                                }
                                // Only the PreDataNum points starting at FirstNewIndex are passed
                                // on, so the file and the grid receive just this pass's batch.
                                UpdateChannelResultsFile(FilenameCh[i], FirstNewIndex[i], PreDataNum[i], ref Time[i], ref Value[i]);
                                
                                if (MaxSize <= 20000)
                                {
                                    AddDataToDatagridView(DataView[i], 0, FirstNewIndex[i], PreDataNum[i], ref Time[i], ref Value[i]);
                                }
                            }
                            // The status is refreshed after each channel that has data, so the
                            // MeasurementStatus tested by the while condition is the latest one
                            // read.
                            Status = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref ExpectedExcecutionTime);
                            if (Status < 0)
                            {
                                throw new WGFMULibException(Status, "");
                            }
                            Progress.ElapsedTime = ElapsedTime;
                        }
                        // The flags are summed after each channel, but only the value left after
                        // the last channel reaches the while condition.
                        checkCount = 0;
                        for (j = 0; j < ChannelList.Length; j++)
                        {
                            checkCount += Status_Flag[j];
                        }

                        // checkCount ends at 1 only when every channel is flagged; together with
                        // WGFMU_STATUS_COMPLETED this ends polling.
                        if(checkCount == ChannelList.Length)
                        {
                            checkCount = 1;
                        }
                        else
                        {
                            checkCount = 0;
                        }
                    }
                }

                // After polling ends, the points read for each channel, counted by RetriveNum, are
                // passed with FileName to AddResultstoTestResultFile.
                AddResultstoTestResultFile(FileName, ref ChannelList, ref RetriveNum, ref Time, ref Value);

                Progress.Close();
            }
            catch (WGFMULibException err)
            {
                // Closes the progress window before rethrowing so it does not stay open after a
                // failure.
                Progress.Close();
                // An empty message marks an exception thrown right after a failing WGFMU call. In
                // that case the driver's own error text is fetched into the shared ErrMsg, whose
                // capacity is one more than ErrMsgSize.
                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    // A message that is already present is kept, with a colon in front.
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                // The function name goes first, so a message passed up through several methods
                // carries each method's name in call order.
                ErrMsg.Insert(0, FunctionName + ":");

                // The original status code is kept in the rethrown exception.
                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());


            }
            catch (Exception ee)
            {
                Progress.Close();
                // Any other exception becomes a WGFMULibException with GENERAL_EXCEPTION_ERROR and
                // a message naming the function and the exception type.
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Waits for the whole run to finish, then reads every channel's results in one call per
        /// channel, from offset 0, into jagged arrays, one inner array per channel.
        /// </summary>
        public void RetrieveResults(ref int[] ChannelList, out double[][] Time, out double[][] Value)
        {
            int Status = 0;
            string FunctionName = "RetrieveResults";

            int i;
            int[] DataSize = new int[ChannelList.Length];
            Time = new double[ChannelList.Length][];
            Value = new double[ChannelList.Length][];

            try
            {
                //get data buffer for memory retriving data and create the datagridview for realtime display
                for (i = 0; i < ChannelList.Length; i++)
                {
                    // Buffers are sized before the wait, and the same DataSize value is later
                    // passed to getMeasureValues as the number of points to read.
                    Status = WGFMU.getMeasureTimeSize(ChannelList[i], ref DataSize[i]);
                    if (Status < 0)
                    {
                        throw new WGFMULibException(Status, "");
                    }
                    Time[i] = new double[DataSize[i]];
                    Value[i] = new double[DataSize[i]];
                }

                // Blocks until the driver reports the run finished; this method has no progress
                // window and no abort check.
                Status = WGFMU.waitUntilCompleted();
                if (Status < 0)
                {
                    throw new WGFMULibException(Status, "");
                }

                //retriving data after the measurement have been completed
                for (i = 0; i < ChannelList.Length; i++)
                {
                    // Channels with no points are not read and keep zero-length arrays.
                    if (DataSize[i] > 0)
                    {
                        Status = WGFMU.getMeasureValues(ChannelList[i], 0, ref DataSize[i], Time[i], Value[i]);
                    }
                    if (Status < 0)
                    {
                        throw new WGFMULibException(Status, "");
                    }
                }


            }

            catch (WGFMULibException err)
            {
                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                ErrMsg.Insert(0, FunctionName + ":");

                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());
            }
            catch (Exception ee)
            {
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }

        }


        /// <summary>
        /// Appends one table, enclosed in &lt;Results&gt; and &lt;/Results&gt; lines, to FileName.
        /// It writes a header row with a time column and a value column for every event of every
        /// channel, then one row per point index up to the largest event size. All arrays are
        /// indexed [channel][event] as GetEventsInfo returns them, and MeasuredTime and
        /// MeasuredValue add a point index.
        /// </summary>
        private void SaveResultsToFileByEvent(string FileName, ref int[] ChannelList, ref string[][] PatternNames, ref string[][] EventNames, ref int[][] Cycles, ref double[][] Loops, ref int[][] Counts, ref int[][] Sizes, ref double[][][] MeasuredTime, ref double[][][] MeasuredValue)
        {
            // FileMode.Append keeps whatever the file already holds, and FileShare.ReadWrite lets
            // other readers and writers open it meanwhile.
            FileStream fs = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);
            string FunctionName = "SaveEventResultsToFile";
            int i, j, k;
            int PatternNameMax = 0;
            int MeasuredTimeMax = 0;

            try
            {
                // PatternNameMax becomes the largest event count on any channel, and
                // MeasuredTimeMax the largest Sizes entry, which sets the number of data rows.
                for (i = 0; i < ChannelList.Length; i++)
                {
                    if (PatternNameMax < PatternNames[i].Length)
                    {
                        PatternNameMax = PatternNames[i].Length;
                    }
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        if (MeasuredTimeMax < Sizes[i][j])
                        {
                            MeasuredTimeMax = Sizes[i][j];
                        }
                    }
                }

                sw.WriteLine("<Results>");
                //1行目の保存
                for (i = 0; i < ChannelList.Length; i++)
                {
                    for (j = 0; j < PatternNameMax; j++)
                    {
                        // A channel with fewer events than PatternNameMax writes nothing for the
                        // missing ones, so each channel takes exactly two columns per own event.
                        if (j < PatternNames[i].Length)
                        {
                            // Header names join event name, cycle, loop and count with no
                            // separator; for example event E, cycle 1, loop 2, count 3 gives "E123
                            // Time [s]".
                            sw.Write(EventNames[i][j] + Cycles[i][j].ToString() + Loops[i][j].ToString() + Counts[i][j].ToString() + " " + "Time [s]");
                            sw.Write(",");
                            sw.Write(EventNames[i][j] + Cycles[i][j].ToString() + Loops[i][j].ToString() + Counts[i][j].ToString() + " " + "Value");
                            sw.Write(",");
                        }
                    }
                }
                sw.WriteLine(""); //改行を入れる　※必要 空行が１つ入るのは仕様

                //2行目の保存
                for (k = 0; k < MeasuredTimeMax; k++)
                {
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        for (j = 0; j < PatternNameMax; j++)
                        {
                            if (j < PatternNames[i].Length)
                            {
                                // An event with fewer points than the current row writes two empty
                                // cells, so later columns stay aligned.
                                if (k < MeasuredTime[i][j].Length)
                                {
                                    sw.Write(DoubleToTrimedString(MeasuredTime[i][j][k]));
                                    sw.Write(",");
                                    sw.Write(DoubleToTrimedString(MeasuredValue[i][j][k]));
                                    sw.Write(",");
                                }
                                else
                                {
                                    sw.Write(",");
                                    sw.Write(",");
                                }
                            }
                        }
                    }
                    // Every row, like the header, ends with a trailing comma before the line
                    // break.
                    sw.WriteLine("");
                }
                sw.WriteLine("</Results>");
                sw.Close();
                fs.Close();
            }
            catch (WGFMULibException err)
            {
                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                ErrMsg.Insert(0, FunctionName + ":");
                Close();
                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());
            }
            catch (Exception ee)
            {
                Close();
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
            finally
            {
                sw.Close();
            }
        }
        /// <summary>
        /// Writes a &lt;Results&gt; block in a different layout. A first row holds a blank cell,
        /// then one Value heading per event with name, cycle, loop and count separated by colons. A
        /// second row, labelled Time (s), holds each event's first measured time. Then one row per
        /// point index starts with a time from PatternTimes and continues with only the values of
        /// every event.
        /// </summary>
        private void NBTISaveResultsToFileByEvent(string FileName, ref int[] ChannelList, ref double[][] PatternTimes, ref string[][] PatternNames, ref string[][] EventNames, ref int[][] Cycles, ref double[][] Loops, ref int[][] Counts, ref int[][] Sizes, ref double[][][] MeasuredTime, ref double[][][] MeasuredValue)
        {
            FileStream fs = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);
            string FunctionName = "NBTISaveEventResultsToFile";
            int i, j, k;
            int PatternNameMax = 0;
            int MeasuredTimeMax = 0;

            try
            {
                for (i = 0; i < ChannelList.Length; i++)
                {
                    if (PatternNameMax < PatternNames[i].Length)
                    {
                        PatternNameMax = PatternNames[i].Length;       //パターンの最大数（実質1）
                    }
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        if (MeasuredTimeMax < Sizes[i][j])
                        {
                            MeasuredTimeMax = Sizes[i][j];            //評価イベントの測定点数
                        }
                    }
                }

                sw.WriteLine("<Results>");

                // The leading blank cell, and the Time (s) label below, are written only when some
                // channel has events; with no events the block is just the two tag lines around
                // two empty lines.
                if (PatternNameMax != 0)
                {  // NBTI では1Line目は空白
                    sw.Write(" ");
                    sw.Write(",");
                }

                for (i = 0; i < ChannelList.Length; i++)
                {
                    for (j = 0; j < PatternNameMax; j++)
                    {
                        if (j < PatternNames[i].Length)
                        {
                            // For example, event E, cycle 1, loop 2, count 3 gives the heading
                            // "E:1:2:3 Value".
                            sw.Write(EventNames[i][j] + ":" + Cycles[i][j].ToString() + ":" + Loops[i][j].ToString() + ":" + Counts[i][j].ToString() + " " + "Value");
                            sw.Write(",");
                        }
                    }
                }
                sw.WriteLine(""); //改行を入れる　※必要 空行が１つ入るのは仕様


                if (PatternNameMax != 0)
                {
                    sw.Write("Time (s)");
                    sw.Write(",");
                }
                for (i = 0; i < ChannelList.Length; i++)
                {
                    for (j = 0; j < PatternNameMax; j++)
                    {
                        if (j < PatternNames[i].Length)
                        {
                            // Reads point 0 of every listed event, so an event without points
                            // makes this throw, and the catch below reports it as
                            // GENERAL_EXCEPTION_ERROR.
                            sw.Write(DoubleToTrimedString(MeasuredTime[i][j][0]));  // Time[0]を記載しておく
                            sw.Write(",");
                        }
                    }
                }
                sw.WriteLine("");  //改行を入れる　※必要 空行が１つ入るのは仕様

                // One row is written per point index. The row starts with the time taken from the
                // first channel whose times reach that row.
                for (k = 0; k < MeasuredTimeMax; k++)
                {
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        // Example: if channel 0 has 50 pattern times and channel 1 has 80, rows 0
                        // to 49 take channel 0's times and rows 50 to 79 take channel 1's.
                        if (k < PatternTimes[i].Length)
                        {
                            sw.Write(DoubleToTrimedString(PatternTimes[i][k]));
                            sw.Write(",");
                            // Only one time cell is written per row, so the loop stops at the
                            // first channel that has it.
                            break;
                        }
                    }
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        for (j = 0; j < PatternNameMax; j++)
                        {
                            if (j < PatternNames[i].Length)
                            {
                                // A missing point gives one empty cell, since each event has a
                                // single column in this layout.
                                if (k < MeasuredTime[i][j].Length)
                                {
                                    sw.Write(DoubleToTrimedString(MeasuredValue[i][j][k]));
                                    sw.Write(",");
                                }
                                else
                                {
                                    sw.Write(",");
                                }
                            }
                        }
                    }
                    sw.WriteLine("");
                }
                sw.WriteLine("</Results>");
                sw.Close();
                fs.Close();
            }
            catch (WGFMULibException err)
            {
                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                ErrMsg.Insert(0, FunctionName + ":");
                Close();
                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());
            }
            catch (Exception ee)
            {
                Close();
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Asks the driver, per channel, how many measurement events it has. It fills arrays
        /// describing each event: pattern and event names, cycle, loop, count, and the Offset and
        /// Size of that event's points within the channel data. Each outer index matches ChList and
        /// each inner index is one event.
        /// </summary>
        public void GetEventsInfo(ref int[] ChList, out string[][] PatternNames, out string[][] EventNames, out int[][] Cycles, out double[][] Loops, out int[][] Counts, out int[][] Offsets, out int[][] Sizes)
        {
            int Status = 0;
            string FunctionName = "GetEventsInfo";

            int i, j;

            int UpdatedMeasureEventSize = 0;

            PatternNames = new string[ChList.Length][];
            EventNames = new string[ChList.Length][];
            Cycles = new int[ChList.Length][];
            Loops = new double[ChList.Length][];
            Counts = new int[ChList.Length][];
            Offsets = new int[ChList.Length][];
            Sizes = new int[ChList.Length][];

            try
            {
                for (i = 0; i < ChList.Length; i++)
                {
                    // Here any nonzero status, not only a negative one, counts as failure.
                    Status = WGFMU.getMeasureEventSize(ChList[i], ref UpdatedMeasureEventSize);
                    if (Status != 0)
                    {
                        throw new WGFMULibException(Status, "");
                    }


                    PatternNames[i] = new string[UpdatedMeasureEventSize];
                    EventNames[i] = new string[UpdatedMeasureEventSize];

                    for (j = 0; j < UpdatedMeasureEventSize; j++)
                    {
                        // Each name slot starts as PATTERN_NAME_MAX spaces; RetrieveResultsByEvent
                        // trims event names before using them in file names and headers.
                        PatternNames[i][j] = new string(' ', PATTERN_NAME_MAX);
                        EventNames[i][j] = new string(' ', PATTERN_NAME_MAX);
                    }

                    //バッファのメモリ情報を入れておく
                    Cycles[i] = new int[UpdatedMeasureEventSize];
                    Loops[i] = new double[UpdatedMeasureEventSize];
                    Counts[i] = new int[UpdatedMeasureEventSize];
                    Offsets[i] = new int[UpdatedMeasureEventSize];
                    Sizes[i] = new int[UpdatedMeasureEventSize];

                    // Channels without events skip getMeasureEvents and keep zero-length arrays,
                    // which later loops treat as having nothing to read or write.
                    if (UpdatedMeasureEventSize > 0)
                    {
                        Status = WGFMU.getMeasureEvents(ChList[i], 0, ref UpdatedMeasureEventSize, PatternNames[i], EventNames[i], Cycles[i], Loops[i], Counts[i], Offsets[i], Sizes[i]);
                        if (Status != 0)
                        {
                            throw new WGFMULibException(Status, "");
                        }
                    }

                }

            }
            catch (WGFMULibException err)
            {
                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                ErrMsg.Insert(0, FunctionName + ":");
                Close();
                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());
            }
            catch (Exception ee)
            {
                Close();
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());

            }
        }
        /// <summary>
        /// Waits for each measurement event in turn and reads its points as soon as that event
        /// completes. Events are visited by event index first and channel second, so event 0 of
        /// every channel is handled before event 1 of any channel. Each event fills one pair of
        /// columns in its channel's grid and is written to its own file. Once every event is read,
        /// the combined table is appended to FileName by SaveResultsToFileByEvent.
        /// </summary>
        public void RetrieveResultsByEvent(ref int[] ChList, string FileName)
        {
            // The wait loop below repeats until isMeasureEventCompleted reports this EventStatus.
            const int WGFMU_MEASURE_EVENT_COMPLETED = 11001;
            int Status = 0;
            string FunctionName = "RetrieveResultsByEvent";
            WGFMU_PROGRESS Progress = new WGFMU_PROGRESS();
            DATAVIEW[] DATA = new DATAVIEW[ChList.Length];
            int i, j;
            string s;

            int MaxSize = 0;
            int[] MaxSizeCh = new int[ChList.Length];


            int[] ColumnCount = new int[ChList.Length];
            string[][] pattern;
            string[][] event_name;
            int[][] cycle;
            double[][] loop;
            int[][] count;
            int[][] size, offset;

            string[][] EventsResultsFileName = new string[ChList.Length][];
            double[][][] time = new double[ChList.Length][][];
            double[][][] value = new double[ChList.Length][][];
            string strDirectoryName, strFileName, strFileExtension;
            System.IO.FileInfo fi;


            int MeasurementStatus = 0, EventIndex = 0, EventStatus = 0, EventOffset = 0, EventSize = 0;
            double ElapsedTime = 0.0, ExpectedExcecutionTime = 0.0;

            int s2;



            try
            {
                fi = new System.IO.FileInfo(FileName);
                strDirectoryName = fi.DirectoryName;
                strFileName = fi.Name;
                strFileExtension = fi.Extension;
                // The extension is cut from the base name and added back at the end of each event
                // file name.
                strFileName = strFileName.Remove(strFileName.Length - strFileExtension.Length);


                GetEventsInfo(ref ChList, out pattern, out event_name, out cycle, out loop, out count, out offset, out size);
                for (i = 0; i < ChList.Length; i++)
                {
                    DATA[i] = new DATAVIEW();

                    time[i] = new double[pattern[i].Length][];
                    value[i] = new double[pattern[i].Length][];
                    EventsResultsFileName[i] = new string[pattern[i].Length];

                    for (j = 0; j < pattern[i].Length; j++)
                    {
                        // MaxSize ends as the largest event count over all channels and bounds the
                        // outer event loop below.
                        if (MaxSize < pattern[i].Length)
                        {
                            MaxSize = pattern[i].Length;
                        }
                        // MaxSizeCh[i] is the largest event size on the channel and sets its
                        // grid's row count.
                        if (MaxSizeCh[i] < size[i][j])
                        {
                            MaxSizeCh[i] = size[i][j];
                        }
                        time[i][j] = new double[size[i][j]];
                        value[i][j] = new double[size[i][j]];
                    }

                    // Two grid columns per event: column 2j holds the times of event j and column
                    // 2j+1 its values.
                    ColumnCount[i] = pattern[i].Length * 2;

                    DATA[i].dataGridViewResult.ColumnCount = ColumnCount[i];

                    DATA[i].dataGridViewResult.RowCount = MaxSizeCh[i];
                    DATA[i].Text = "Channel " + ChList[i].ToString();

                    for (j = 0; j < pattern[i].Length; j++)
                    {
                        // Example: FileName run.csv in directory D, event E with cycle 1, loop 2,
                        // count 3, on channel 101 gives D\run_E-1_2_3_101.csv.
                        s = "-" + cycle[i][j].ToString() + "_" + loop[i][j] + "_" + count[i][j];
                        EventsResultsFileName[i][j] = strDirectoryName + @"\" + strFileName + "_" + event_name[i][j].Trim() + s + "_" + ChList[i].ToString() + strFileExtension;
                        // Sorting is turned off so rows stay in point order.
                        DATA[i].dataGridViewResult.Columns[j * 2].SortMode = DataGridViewColumnSortMode.NotSortable;
                        DATA[i].dataGridViewResult.Columns[j * 2 + 1].SortMode = DataGridViewColumnSortMode.NotSortable;
                        s = ":" + cycle[i][j].ToString() + ":" + loop[i][j].ToString() + ":" + count[i][j].ToString();
                        DATA[i].dataGridViewResult.Columns[j * 2].HeaderText = event_name[i][j].Trim() + s + " Time(s)";
                        DATA[i].dataGridViewResult.Columns[j * 2 + 1].HeaderText = event_name[i][j].Trim() + s + " Value";
                    }

                    for (j = 0; j < MaxSizeCh[i]; j++)
                    {
                        DATA[i].dataGridViewResult.Rows[j].HeaderCell.Value = j.ToString();
                    }
                    DATA[i].Show();
                }

                MeasurementStatus = 0;
                ElapsedTime = 0; ExpectedExcecutionTime = 0;

                Status = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref ExpectedExcecutionTime);
                if (Status < 0)
                {
                    throw new WGFMULibException(Status, "");
                }
                Progress.ElapsedTime = ElapsedTime;
                Progress.ExpectedExcecutionTime = ExpectedExcecutionTime;

                Progress.Show();

                // Event j of every channel is waited for and read before moving to event j+1.
                for (j = 0; j < MaxSize; j++)
                {                    
                    for (i = 0; i < ChList.Length; i++)
                    {
                        // Channels with fewer than j + 1 events are skipped.
                        if (j < pattern[i].Length)
                        {
                            EventStatus = 0;
                            // Polls about every 100 ms until the event completes, checking the
                            // abort flag at the start of each pass.
                            while (EventStatus != WGFMU_MEASURE_EVENT_COMPLETED)
                            {
                                if (Progress.AbortStatus == 1)
                                {
                                    Progress.Close();
                                    Status = WGFMU.abort();
                                    if (Status < 0)
                                    {
                                        throw new WGFMULibException(Status, "");
                                    }
                                    // Abort returns at once: nothing more is read and
                                    // SaveResultsToFileByEvent is not called, so only the
                                    // per-event files already written remain.
                                    return;
                                }
                                Status = WGFMU.isMeasureEventCompleted(ChList[i], pattern[i][j], event_name[i][j], cycle[i][j], loop[i][j], count[i][j], ref EventStatus, ref EventIndex, ref EventOffset, ref EventSize);
                                if (Status < 0)
                                {
                                    throw new WGFMULibException(Status, "");
                                }
                                System.Threading.Thread.Sleep(100);
                                Status = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref ExpectedExcecutionTime);
                                if (Status < 0)
                                {
                                    throw new WGFMULibException(Status, "");
                                }
                                Progress.ElapsedTime = ElapsedTime;
                                Progress.ExpectedExcecutionTime = ExpectedExcecutionTime;
                                Application.DoEvents();

                            }

                            // Reads size[i][j] points starting at the event's offset in the
                            // channel data, using the values GetEventsInfo returned.
                            Status = WGFMU.getMeasureValues(ChList[i], offset[i][j], ref size[i][j], time[i][j], value[i][j]);
                            if (Status < 0)
                            {
                                throw new WGFMULibException(Status, "");
                            }

                            // Times go to column 2j through DoubleToTrimedString.
                            for (s2 = 0; s2 < value[i][j].Length; s2++)
                            {
                                DATA[i].dataGridViewResult[j * 2, s2].Value = DoubleToTrimedString(time[i][j][s2]);  
                            }

                            Application.DoEvents();
                            for (s2 = 0; s2 < value[i][j].Length; s2++)
                            {
                                // Values go to column 2j+1 in scientific notation with six
                                // decimals; for example 0.0012345678 shows as 1.234568E-03.
                                DATA[i].dataGridViewResult[j * 2 + 1, s2].Value = value[i][j][s2].ToString("0.000000E+00");
                            }

                            Application.DoEvents();
                            // The event's whole array, from index 0, is written to that event's
                            // own file.
                            UpdateChannelResultsFile(EventsResultsFileName[i][j], 0, value[i][j].Length, ref time[i][j], ref value[i][j]);

                        }
                    }

                }

                Progress.Close();

                // Reached only after every event of every channel has been read, so the combined
                // table holds all of them.
                SaveResultsToFileByEvent(FileName, ref ChList, ref pattern, ref event_name, ref cycle, ref loop, ref count, ref size, ref time, ref value);
            }
            catch (WGFMULibException err)
            {
                Progress.Close();

                if (err.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + err.Message);
                }
                // Nested failures build a chain; a GetEventsInfo failure arrives here as
                // "GetEventsInfo:text" and leaves as "RetrieveResultsByEvent::GetEventsInfo:text".
                ErrMsg.Insert(0, FunctionName + ":");
                Close();
                throw new WGFMULibException(err.StatusCode, ErrMsg.ToString());


            }
            catch (Exception ee)
            {
                Progress.Close();
                Close();
                ErrMsg = new StringBuilder(FunctionName + " : " + ee.GetType().FullName + " : " + ee.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

    }
}
