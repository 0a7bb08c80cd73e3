#pragma warning disable 1591
using System;
using System.Text;

using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace WGFMU_SAMPLE_Lib
{
    public partial class WGFMULib
    {
        /// <summary>
        /// Reads the results of a running sequence block by block while it runs. It shows one grid
        /// per channel, updates a file per block, and writes the summary file once every block is
        /// complete. Each block is a run of adjacent events with the same pattern, cycle and loop.
        /// </summary>
        public void RetrieveResultsByPatternRealTime(ref int[] ChList, string FileName,double Hold)
        {
            int status = 0;

            // **** Catch  instance of WGFMULibException and  Exception  when error opccurs in WGFMULIB function ******/
            const string FuncName = "RetrieveResultsByPatternRealTime";

            // **** Local variables ****//
            WGFMU_PROGRESS WGFMUProgress = new WGFMU_PROGRESS();

            DATAVIEW[] dataview = new DATAVIEW[ChList.Length];


            int i, j, k, l;
            string FileDir,FileBase,Extension;

            int MaxEventCount = 0;
            int[] EventCount = new int[ChList.Length];
            int[] MaxBlockSize = new int[ChList.Length];

            string[][] PatternNames,EventNames;
            int[][] Counts,Cycles,Offsets;
            double[][] Loops;
            int[][] Sizes;
            string[][] PatternLabels = new string[ChList.Length][];
            double[][][] MeasValue = new double[ChList.Length][][];
            double[][][] PatternTime = new double[ChList.Length][][];
            int[] ColumnCount = new int[ChList.Length];
            int[][] LabelBlockCount = new int[ChList.Length][];
            int[][] BlockSize = new int[ChList.Length][];
            string[][] BlockLabels = new string[ChList.Length][];
            string[][] BlockLabels2 = new string[ChList.Length][];
            int[][] BlockStart = new int[ChList.Length][];

            int EventFrom, EventFromN, Counter;

            System.IO.FileInfo fi;
            int StatusCode;
            double ElapsedTime, ExpectedExcecutionTime;

            int AllCheck;
            int[] ResultPoint, ResultCount, TotalResultCount, SearchPoint, CompleteFlag, BLockRunCount;

            int PrePoint;


            try
            {
                fi = new System.IO.FileInfo(FileName);
                FileDir = fi.DirectoryName;
                FileBase = fi.Name;
                Extension = fi.Extension;
                // Strips the extension from the file name, so "r.csv" gives "r". The extension is
                // added back after the block label.
                FileBase = FileBase.Remove(FileBase.Length - Extension.Length);

                // **** Assemble measurement informations regarding patterns ****//
                GetEventsInfo(ref ChList, out PatternNames, out EventNames, out Cycles, out Loops, out Counts, out Offsets, out Sizes);

               
                

                // **** Make label block ****//
                for (i = 0; i < ChList.Length; i++)
                {
                    EventCount[i] = 0;
                    EventFrom = 0;
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        // A channel with no events keeps EventCount 0, so all its block arrays are
                        // created empty.
                        if (j == 0) EventCount[i] = 1;

                        // Only adjacent events merge into a block, since each event is compared
                        // with the first event of the current run. For pattern names A, A, B, A
                        // with equal cycle and loop, EventCount is 3, not 2.
                        if (PatternNames[i][EventFrom] != PatternNames[i][j] || Cycles[i][EventFrom] != Cycles[i][j] || Loops[i][EventFrom] != Loops[i][j])
                        {
                            EventCount[i] = EventCount[i] + 1;
                            EventFrom = j;
                        }
                    }

                    LabelBlockCount[i] = new int[EventCount[i]];
                    BlockSize[i] = new int[EventCount[i]];
                    BlockLabels[i] = new string[EventCount[i]];
                    BlockLabels2[i] = new string[EventCount[i]];
                    BlockStart[i] = new int[EventCount[i]];

                }

                for (i = 0; i < ChList.Length; i++)
                {
                    EventFrom = 0;
                    EventFromN = 0;
                    // Guarded because the block arrays have length 0 for a channel without events.
                    if (PatternNames[i].Length > 0)
                    {
                        LabelBlockCount[i][0] = 0;
                    }

                    Counter = 0;
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        if (PatternNames[i][EventFrom] == PatternNames[i][j] && Cycles[i][EventFrom] == Cycles[i][j] && Loops[i][EventFrom] == Loops[i][j])
                        {
                            LabelBlockCount[i][EventFromN] = LabelBlockCount[i][EventFromN] + 1;
                            if (Counter == 0)
                            {
                                // Both labels come from the block's first event. The colon form is
                                // used for grid headers and the summary file, the underscore form
                                // for per-block file names.
                                BlockLabels[i][EventFromN] = PatternNames[i][EventFrom] + ":" + Cycles[i][EventFrom]+ ":" + Loops[i][EventFrom];
                                BlockLabels2[i][EventFromN] = PatternNames[i][EventFrom] + "_" + Cycles[i][EventFrom] + "_" + Loops[i][EventFrom];
                            }
                            Counter++;
                        }
                        else
                        {
                            // Moving the block start to this event and stepping j back makes the
                            // next pass test the same event against itself. It then matches, is
                            // counted in the new block, and its label is written because Counter
                            // is back to 0.
                            EventFrom = j;
                            j--;
                            EventFromN++;
                            Counter = 0;
                        }

                    }
                }

                for (i = 0; i < ChList.Length; i++)
                {
                    l = 0;
                    for (j = 0; j < EventCount[i]; j++)
                    {
                        BlockSize[i][j] = 0;
                        // l walks Sizes in event order across all blocks of the channel, so the
                        // block counts must add up to PatternNames[i].Length. For LabelBlockCount
                        // {2,1} and Sizes {10,10,5}, BlockSize becomes {20,5}.
                        for (k = 0; k < LabelBlockCount[i][j]; k++)
                        {
                            BlockSize[i][j] = BlockSize[i][j] + Sizes[i][l];
                            l++;
                        }
                    }
                }

                for (i = 0; i < ChList.Length; i++)
                {
                    for (j = 0; j < EventCount[i]; j++)
                    {
                        if (j == 0)
                        { BlockStart[i][j] = 0; }
                        else
                        {
                            // Each block's offset in the channel's flat result index is the sum of
                            // the sizes before it. For BlockSize {20,5}, BlockStart is {0,20}.
                            BlockStart[i][j] = BlockStart[i][j - 1] + BlockSize[i][j - 1];
                        }

                    }
                }


                // **** Build Measurement Result View ****//

                for (i = 0; i < ChList.Length; i++)
                {
                    // Channels without events get no grid and their dataview entry stays null. The
                    // capture loop touches a grid only when i < EventCount[j], which needs at
                    // least one event.
                    if (PatternNames[i].Length > 0)
                    {
                        dataview[i] = new DATAVIEW();

                        MeasValue[i] = new double[EventCount[i]][];
                        PatternTime[i] = new double[EventCount[i]][];
                        PatternLabels[i] = new string[EventCount[i]];

                        if (MaxEventCount < EventCount[i]) MaxEventCount = EventCount[i];

                        for (j = 0; j < EventCount[i]; j++)
                        {
                            if (MaxBlockSize[i] < BlockSize[i][j]) MaxBlockSize[i] = BlockSize[i][j];
                            MeasValue[i][j] = new double[BlockSize[i][j]];
                            PatternTime[i][j] = new double[BlockSize[i][j]];
                        }

                        // Each block takes two grid columns: time at j*2 and value at j*2+1.
                        ColumnCount[i] = EventCount[i] * 2;

                        dataview[i].dataGridViewResult.ColumnCount = ColumnCount[i];
                        // Rows are sized for the longest block, so shorter blocks leave empty
                        // cells below their data.
                        dataview[i].dataGridViewResult.RowCount = MaxBlockSize[i];

                        dataview[i].Text = "Channel " + ChList[i];

                        for (j = 0; j < EventCount[i]; j++)
                        {
                            // Per-block file path is dir\base_label_channel.ext. For "data\r.csv",
                            // block label A_1_1 and channel 101 it is "data\r_A_1_1_101.csv".
                            PatternLabels[i][j] = FileDir + "\\" + FileBase + "_" + BlockLabels2[i][j] + "_" + ChList[i] + Extension;
                            dataview[i].dataGridViewResult.Columns[j * 2].HeaderText = BlockLabels[i][j] + " Time(s)";
                            dataview[i].dataGridViewResult.Columns[j * 2 + 1].HeaderText = BlockLabels[i][j] + " Value";
                        }


                        for (j = 0; j < MaxBlockSize[i]; j++)
                        {
                            dataview[i].dataGridViewResult.Rows[j].HeaderCell.Value = j.ToString();
                        }

                        dataview[i].Show();




                    }
                }

                // ****  Show Progress Information ****//
                StatusCode = 0;
                ElapsedTime = 0;
                ExpectedExcecutionTime = 0;


                // A negative status is thrown with an empty message, so the catch block fetches
                // the library's own error text.
                status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                if (status < 0)
                {
                    throw new WGFMULibException(status, "");
                }



                WGFMUProgress.ElapsedTime = ElapsedTime;
                WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;
                // The progress window is modeless. Its AbortStatus is read inside the capture
                // loop.
                WGFMUProgress.Show();
                

                // ****Data capture ****//


                AllCheck = 0;

                ResultPoint = new int[ChList.Length];
                ResultCount = new int[ChList.Length];
                TotalResultCount = new int[ChList.Length];
                SearchPoint = new int[ChList.Length];
                CompleteFlag = new int[ChList.Length];
                BLockRunCount = new int[ChList.Length];
                PrePoint = 0;

                



                status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                if (status < 0)
                {
                    throw new WGFMULibException(status, "");
                }



                WGFMUProgress.ElapsedTime = ElapsedTime;
                WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;
                WGFMUProgress.Show();



                // One pass per block index, up to the largest block count of any channel.
                for (i = 0; i < MaxEventCount; i++)
                {
                   

                    StatusCode = 0;
                    while (AllCheck != 1)
                    {
                        
                        // Poll every 100 ms. DoEvents lets the progress window and the grids
                        // repaint and lets the abort button set AbortStatus.
                        Thread.Sleep(100);
                        status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                        if (status < 0)
                        {
                            throw new WGFMULibException(status, "");
                        }


                        WGFMUProgress.ElapsedTime = ElapsedTime;
                        WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;

                        System.Windows.Forms.Application.DoEvents();
                        for (j = 0; j < ChList.Length; j++)
                        {
                            if (i < EventCount[j])
                            {
                                BLockRunCount[j] = BlockSize[j][i];
                                // PrePoint is reset before each channel's read, so every poll
                                // reads the block again from its first point.
                                // UpdateChannelResultsFile then gets the whole prefix read so far.
                                PrePoint = 0;
                                status = WGFMU.getMeasureValueSize(ChList[j], ref ResultPoint[j], ref TotalResultCount[j]);
                                if (status < 0)
                                {
                                    throw new WGFMULibException(status, "");
                                }

                                // ResultPoint is the number of points the channel has produced so
                                // far. Taking away the block start and clamping to [0, BlockSize]
                                // gives how many of them belong to this block. With BlockStart 20,
                                // size 5 and ResultPoint 23, SearchPoint is 3. With ResultPoint 40
                                // it is 5.
                                SearchPoint[j] = ResultPoint[j] - BlockStart[j][i];
                                if (SearchPoint[j] < 0) SearchPoint[j] = 0;
                                if (SearchPoint[j] > BLockRunCount[j]) SearchPoint[j] = BLockRunCount[j];
                                ResultCount[j] = SearchPoint[j] - PrePoint;
                                // If no new points belong to this block, CompleteFlag keeps its
                                // value from the last poll. After the reset at the end of each
                                // block that value is 0, so the channel stays incomplete.
                                if (ResultCount[j] > 0)
                                {
                                    for (k = 0; k < ResultCount[j]; k++)
                                    {
                                        status = WGFMU.getMeasureValue(ChList[j], BlockStart[j][i] + k + PrePoint, ref PatternTime[j][i][k + PrePoint], ref MeasValue[j][i][k + PrePoint]);
                                        if (status < 0)
                                        {
                                            throw new WGFMULibException(status, "");
                                        }
                                        // Hold is subtracted from every time before display. The
                                        // shifted times also go to the per-block file and to the
                                        // summary file.
                                        PatternTime[j][i][k + PrePoint] = PatternTime[j][i][k + PrePoint]-Hold;
                                    }

                                    for (k = 0; k < ResultCount[j]; k++)
                                    {
                                        // Rounds the time to the nearest nanosecond.
                                        // 1.2345678912e-3 s becomes 1.234568e-3 s.
                                        dataview[j].dataGridViewResult[i * 2, PrePoint + k].Value = DoubleToTrimedString(1E-9 * Math.Round(PatternTime[j][i][PrePoint + k] / 1E-9));
                                        dataview[j].dataGridViewResult[i * 2 + 1, PrePoint + k].Value = DoubleToTrimedString(MeasValue[j][i][PrePoint + k]);
                                    }
                                    UpdateChannelResultsFile(PatternLabels[j][i], PrePoint, ResultCount[j], ref PatternTime[j][i], ref MeasValue[j][i]);
                                    PrePoint = SearchPoint[j];
                                    ResultCount[j] = 0;

                                    // A block is complete only when every one of its points has
                                    // been read.
                                    if (PrePoint == BLockRunCount[j]) { CompleteFlag[j] = 1; }
                                    else
                                    {
                                        if (PatternNames[j].Length == 0)
                                        {
                                            CompleteFlag[j] = 1;
                                        }
                                        else
                                        {
                                            CompleteFlag[j] = 0;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A channel with fewer blocks than MaxEventCount counts as
                                // complete for the higher block indexes, so it cannot hold up the
                                // others.
                                CompleteFlag[j] = 1;
                            }
                        }

                        StatusCode = 0;
                        for (j = 0; j < ChList.Length; j++)
                        {
                            StatusCode += CompleteFlag[j];
                        }

                        // The loop leaves only when every channel has finished block i. Blocks are
                        // therefore captured strictly in order, one index at a time across all
                        // channels.
                        if (StatusCode == ChList.Length)
                        {
                            AllCheck = 1;
                        }

                        // Abort is checked after every poll. It stops the instrument and returns
                        // without writing the summary file.
                        if (WGFMUProgress.AbortStatus == 1)
                        {
                            WGFMUProgress.Close();

                            status = WGFMU.abort();

                            if (status < 0)
                            {
                                throw new WGFMULibException(status, "");
                            }

                            return;
                        }
                    }


                    // Clears the completion flags so every channel starts the next block as
                    // incomplete.
                    for (j = 0; j < ChList.Length; j++)
                    {
                        PrePoint = 0;
                        CompleteFlag[j] = 0;
                    }

                    AllCheck = 0;
                    
                }


                WGFMUProgress.Close();




                SaveResultsToFileByPattern(FileName, ref ChList, ref BlockLabels, ref PatternTime, ref MeasValue);


                // **** Catch  instance of WGFMULibException and  Exception  when error opccurs in this function ******//
            }
            catch (WGFMULibException ex)
            {

                // An empty message means the text comes from the library through getErrorSize and
                // getError. Otherwise the message already carried is used with a leading colon.
                if (ex.Message == "")
                {
                    // ****  WGFMULIB Error  ****//
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    // Capacity allows one character beyond the size the library reports.
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);

                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + ex.Message);
                    // ****  WGFMU API Error  ****//

                }

                // The function name is put first, so callers see which step failed.
                ErrMsg.Insert(0, FuncName + ":");
                WGFMUProgress.Close();
                // Both catch paths close the progress window and this object before rethrowing, so
                // callers only ever get WGFMULibException.
                this.Close();
                throw new WGFMULibException(ex.StatusCode, ErrMsg.ToString());

            }


            catch (Exception ex)
            {

                ////Close for abnormal handling
                WGFMUProgress.Close();
                this.Close();

                ErrMsg = new StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                // Any other exception is wrapped with GENERAL_EXCEPTION_ERROR, its type name and
                // its message.
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());

            }


        }

        /// <summary>
        /// Appends one &lt;Results&gt; section to the file. The first column holds time and there
        /// is one value column per block, channels in list order. FileShare.ReadWrite lets other
        /// readers open the file while it is written.
        /// </summary>
        private void NBTISaveResultsToFileByPattern(string FileName, ref int[] ChannelList, ref double[][] PatternTimes, ref string[][] PatternLabel, ref double[][][] MeasuredTime, ref double[][][] MeasuredValue)
        {
            // Opened before the try block, so an exception from opening the file passes to the
            // caller unwrapped.
            System.IO.FileStream fileStream = new System.IO.FileStream(FileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);

            System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileStream);

            const string FuncName = "NBTISaveResultsByPatternToFile";

            int i, j, k;
            int NumPattern = 0, NumData = 0;
            double Time_Diff=0;
           

            try
            {
                // ***** 2015/3/20 add Eliminate null data form scan result
                for (i = 0; i < ChannelList.Length; i++)
                {
                    // NumPattern is the largest block count of any channel, and NumData the
                    // longest block. They set the column and row counts.
                    if (NumPattern < PatternLabel[i].Length) NumPattern = PatternLabel[i].Length;

                    for (j = 0; j < PatternLabel[i].Length; j++)
                    {
                        if (NumData < MeasuredTime[i][j].Length) NumData = MeasuredTime[i][j].Length;
                    }
                }


                // ****  Save File Heder Information ****//
                streamWriter.WriteLine("<Results>");


                // A blank cell above the time column, written only when some channel has blocks.
                if (NumPattern != 0)
                {
                    streamWriter.Write(" ");
                    streamWriter.Write(",");
                }

                for (i = 0; i < ChannelList.Length; i++)
                {
                    for (j = 0; j < NumPattern; j++)
                    {
                        if (j < PatternLabel[i].Length)
                        {
                            streamWriter.Write(PatternLabel[i][j] + " Value");
                            streamWriter.Write(",");
                        }
                    }
                }

                streamWriter.WriteLine("");
                if (NumPattern != 0)
                {
                    streamWriter.Write("Time (s)");
                    streamWriter.Write(",");
                }

                for (i = 0; i < ChannelList.Length; i++)
                {
                    for (j = 0; j < NumPattern; j++)
                    {
                        if (j < PatternLabel[i].Length)
                        {
                            // The second header row holds the first time of each block.
                            streamWriter.Write(DoubleToTrimedString(MeasuredTime[i][j][0]));
                            streamWriter.Write(",");
                        }
                    }
                }

                streamWriter.WriteLine("");

                // ****  Save Datas Separeted by comma evern event ****//
                for (k = 0; k < NumData; k++)
                {
                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        // The time comes from the first block of the first channel that reaches row k
                        j = 0;
                        while (j < PatternLabel[i].Length && k >= MeasuredTime[i][j].Length) j++;
                        if (j < PatternLabel[i].Length)
                        {
                            // 2015/3/20 Correction to avoid reference to null array (reference time difference only when there is a measurement label )
                            Time_Diff = MeasuredTime[i][j][k] - (MeasuredTime[i][j][0] - PatternTimes[i][0]);

                            streamWriter.Write(DoubleToTrimedString(Time_Diff));
                            streamWriter.Write(",");
                            // Only one time cell per row, taken from the first channel that has a
                            // block long enough.
                            break;
                        }
                    }

                    for (i = 0; i < ChannelList.Length; i++)
                    {
                        for (j = 0; j < NumPattern; j++)
                        {
                            if (j < PatternLabel[i].Length)
                            {

                                // ***** 2015/3/20 add Eliminate null data form scan result
                                if (k < MeasuredTime[i][j].Length)
                                {
                                    streamWriter.Write(DoubleToTrimedString(MeasuredValue[i][j][k]));
                                    streamWriter.Write(",");
                                }
                                else
                                {
                                    // An empty cell keeps the columns aligned where a block is
                                    // shorter than NumData.
                                    streamWriter.Write(",");
                                }
                            }

                        }
                    }
                    streamWriter.WriteLine("");
                }


                // ****  Save File End Information ****//
                streamWriter.WriteLine("</Results>");


                //**** Close File ****//
                streamWriter.Close();
                fileStream.Close();

            }

            // **** Catch  instance of WGFMULibException and  Exception  when error opccurs in this function ******//
            catch (WGFMULibException ex)
            {

                if (ex.Message == "")
                {
                    // ****  WGFMULIB Error  ****//
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);

                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + ex.Message);
                    // ****  WGFMU API Error  ****//

                }

                ErrMsg.Insert(0, FuncName + ":");

                this.Close();
                throw new WGFMULibException(ex.StatusCode, ErrMsg.ToString());

            }


            catch (Exception ex)
            {

                ////Close for abnormal handling
                this.Close();
                ErrMsg = new StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());

            }
            finally
            {
                // Runs on both the normal and the rethrow path. A second Close after the normal
                // path has no further effect.
                streamWriter.Close();
            }


        }


        /// <summary>
        /// Same capture as RetrieveResultsByPatternRealTime, but with one value column per block.
        /// The first pattern's measure times, shifted by BiasHold, label the rows, and block start
        /// offsets go in an extra top row.
        /// </summary>
        public void NBTIRetrieveResultsByPatternRealTime(ref int[] ChList, string FileName, double BiasHold)
        {
            int status = 0;

            // **** Catch  instance of WGFMULibException and  Exception  when error opccurs in WGFMULIB function ******/
            const string FuncName = "NBTIRetrieveResultsByPatternRealTime";

            // **** Local variables ****//
            WGFMU_PROGRESS WGFMUProgress = new WGFMU_PROGRESS();

            DATAVIEW[] dataview = new DATAVIEW[ChList.Length];


            int i, j, k, l;
            string FileDir, FileBase, Extension;

            int MaxEventCount = 0;
            int[] EventCount = new int[ChList.Length];
            int[] MaxBlockSize = new int[ChList.Length];

            string[][] PatternNames, EventNames;
            int[][] Counts, Cycles, Offsets;
            double[][] Loops;
            int[][] Sizes;
            string[][] PatternLabels = new string[ChList.Length][];
            double[][][] MeasValue = new double[ChList.Length][][];
            double[][][] PatternTime = new double[ChList.Length][][];
            int[][] LabelBlockCount = new int[ChList.Length][];
            int[][] BlockSize = new int[ChList.Length][];
            string[][] BlockLabels = new string[ChList.Length][];
            string[][] BlockLabels2 = new string[ChList.Length][];
            int[][] BlockStart = new int[ChList.Length][];
            double[][] MeasureTimeEach = new double[ChList.Length][];



            int EventFrom, EventFromN, Counter;

            int resultDataCount = 0;

            System.IO.FileInfo fi;
            int StatusCode;
            double ElapsedTime, ExpectedExcecutionTime;

            int AllCheck;
            int[] ResultPoint, ResultCount, TotalResultCount, SearchPoint, CompleteFlag, BLockRunCount;
            int[] CountPerScan = new int[ChList.Length];
            int PrePoint;


            try
            {
                fi = new System.IO.FileInfo(FileName);
                FileDir = fi.DirectoryName;
                FileBase = fi.Name;
                Extension = fi.Extension;
                FileBase = FileBase.Remove(FileBase.Length - Extension.Length);

                // **** Assemble measurement informations regarding patterns ****//
                GetEventsInfo(ref ChList, out PatternNames, out EventNames, out Cycles, out Loops, out Counts, out Offsets, out Sizes);

                // **** Make label block ****//
                for (i = 0; i < ChList.Length; i++)
                {
                    EventCount[i] = 0;
                    EventFrom = 0;
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        if (j == 0) EventCount[i] = 1;

                        if (PatternNames[i][EventFrom] != PatternNames[i][j] || Cycles[i][EventFrom] != Cycles[i][j] || Loops[i][EventFrom] != Loops[i][j])
                        {
                            EventCount[i] = EventCount[i] + 1;
                            EventFrom = j;
                        }
                    }

                    LabelBlockCount[i] = new int[EventCount[i]];
                    BlockSize[i] = new int[EventCount[i]];
                    BlockLabels[i] = new string[EventCount[i]];
                    BlockLabels2[i] = new string[EventCount[i]];
                    BlockStart[i] = new int[EventCount[i]];

                }

                for (i = 0; i < ChList.Length; i++)
                {
                    EventFrom = 0;
                    EventFromN = 0;
                    if (PatternNames[i].Length > 0)
                    {
                        LabelBlockCount[i][0] = 0;
                    }

                    Counter = 0;
                    for (j = 0; j < PatternNames[i].Length; j++)
                    {
                        if (PatternNames[i][EventFrom] == PatternNames[i][j] && Cycles[i][EventFrom] == Cycles[i][j] && Loops[i][EventFrom] == Loops[i][j])
                        {
                            LabelBlockCount[i][EventFromN] = LabelBlockCount[i][EventFromN] + 1;
                            if (Counter == 0)
                            {
                                BlockLabels[i][EventFromN] = PatternNames[i][EventFrom] + ":" + Cycles[i][EventFrom] + ":" + Loops[i][EventFrom];
                                BlockLabels2[i][EventFromN] = PatternNames[i][EventFrom] + "_" + Cycles[i][EventFrom] + "_" + Loops[i][EventFrom];
                            }
                            Counter++;
                        }
                        else
                        {
                            EventFrom = j;
                            j--;
                            EventFromN++;
                            Counter = 0;
                        }

                    }
                }

                for (i = 0; i < ChList.Length; i++)
                {
                    l = 0;
                    for (j = 0; j < EventCount[i]; j++)
                    {
                        // Reset only for channels with events. For other channels the loop runs
                        // zero times anyway.
                        if (PatternNames[i].Length > 0)
                        {
                            BlockSize[i][j] = 0;
                        }
                        for (k = 0; k < LabelBlockCount[i][j]; k++)
                        {
                            BlockSize[i][j] = BlockSize[i][j] + Sizes[i][l];
                            l++;
                        }
                    }
                }

                for (i = 0; i < ChList.Length; i++)
                {
                    for (j = 0; j < EventCount[i]; j++)
                    {
                        if (j == 0)
                        { BlockStart[i][j] = 0; }
                        else
                        {
                            BlockStart[i][j] = BlockStart[i][j - 1] + BlockSize[i][j - 1];
                        }

                    }
                }

                for (i = 0; i < ChList.Length; i++)
                {
                    if (PatternNames[i].Length > 0)
                    {
                        // Measure times come only from the channel's first pattern. They are used
                        // as row labels for all of its blocks.
                        status = WGFMU.getPatternMeasureTimeSize(PatternNames[i][0], ref resultDataCount);
                        if (status < 0)
                        {
                            throw new WGFMULibException(status, "");
                        }   // from 1.1.10-1


                        MeasureTimeEach[i] = new double[resultDataCount];

                        // Starts at index 0. resultDataCount gives the array size on input and
                        // returns the count filled.
                        status = WGFMU.getPatternMeasureTimes(PatternNames[i][0],0, ref resultDataCount, MeasureTimeEach[i]);
                        if (status < 0)
                        {
                            throw new WGFMULibException(status, "");
                        }   // from 1.1.10-1
                    }
                }

                // **** Build Measurement Result View ****//

                for (i = 0; i < ChList.Length; i++)
                {
                    if (PatternNames[i].Length > 0)
                    {
                        dataview[i] = new DATAVIEW();

                        MeasValue[i] = new double[EventCount[i]][];
                        PatternTime[i] = new double[EventCount[i]][];
                        PatternLabels[i] = new string[EventCount[i]];

                        if (MaxEventCount < EventCount[i]) MaxEventCount = EventCount[i];

                        for (j = 0; j < EventCount[i]; j++)
                        {
                            if (MaxBlockSize[i] < BlockSize[i][j]) MaxBlockSize[i] = BlockSize[i][j];
                            MeasValue[i][j] = new double[BlockSize[i][j]];
                            PatternTime[i][j] = new double[BlockSize[i][j]];
                        }

                        // One column per block holding values only. Time moves to the row headers.
                        CountPerScan[i] = EventCount[i];    // from 1.1.10-1
                        dataview[i].dataGridViewResult.ColumnCount = CountPerScan[i];    // from 1.1.10-1
                        // One extra row because row 0 holds each block's start offset, so data
                        // rows are shifted by one.
                        dataview[i].dataGridViewResult.RowCount = MaxBlockSize[i] + 1;

                        dataview[i].Text = "Channel " + ChList[i];



                        for (j = 0; j < EventCount[i]; j++)
                        {
                            PatternLabels[i][j] = FileDir + "\\" + FileBase + "_" + BlockLabels2[i][j] + "_" + ChList[i] + Extension;
                            dataview[i].dataGridViewResult.Columns[j].HeaderText = BlockLabels[i][j] + " Value";  // from 1.1.10-1
                        }


                        dataview[i].dataGridViewResult.Rows[0].HeaderCell.Value = "Time (s)";  // from 1.1.10-1
                        for (j = 0; j < MeasureTimeEach[i].Length; j++)
                        {
                            // Subtracts BiasHold and rounds to the nanosecond. These adjusted
                            // times are the PatternTimes the summary file uses later.
                            MeasureTimeEach[i][j] = 1E-9 * Math.Round((MeasureTimeEach[i][j] - BiasHold) / 1E-9);
                            dataview[i].dataGridViewResult.Rows[j + 1].HeaderCell.Value = DoubleToTrimedString(MeasureTimeEach[i][j]);  // from 1.1.10-1
                        }

                        dataview[i].Show();




                    }
                }

                // ****  Show Progress Information ****//
                StatusCode = 0;
                ElapsedTime = 0;
                ExpectedExcecutionTime = 0;


                status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                if (status < 0)
                {
                    throw new WGFMULibException(status, "");
                }



                WGFMUProgress.ElapsedTime = ElapsedTime;
                WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;
                WGFMUProgress.Show();

                // ****Data capture ****//


                AllCheck = 0;

                ResultPoint = new int[ChList.Length];
                ResultCount = new int[ChList.Length];
                TotalResultCount = new int[ChList.Length];
                SearchPoint = new int[ChList.Length];
                CompleteFlag = new int[ChList.Length];
                BLockRunCount = new int[ChList.Length];
                PrePoint = 0;





                status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                if (status < 0)
                {
                    throw new WGFMULibException(status, "");
                }



                WGFMUProgress.ElapsedTime = ElapsedTime;
                WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;
                WGFMUProgress.Show();



                for (i = 0; i < MaxEventCount; i++)
                {


                    StatusCode = 0;
                    while (AllCheck != 1)
                    {
                        Application.DoEvents();   // from 1.1.10-1
                        Thread.Sleep(100);
                        status = WGFMU.getStatus(ref StatusCode, ref ElapsedTime, ref ExpectedExcecutionTime);

                        if (status < 0)
                        {
                            throw new WGFMULibException(status, "");
                        }


                        WGFMUProgress.ElapsedTime = ElapsedTime;
                        WGFMUProgress.ExpectedExcecutionTime = ExpectedExcecutionTime;

                        Application.DoEvents();   // from 1.1.10-1
                        for (j = 0; j < ChList.Length; j++)
                        {
                            if (i < EventCount[j])
                            {
                                BLockRunCount[j] = BlockSize[j][i];
                                PrePoint = 0;
                                status = WGFMU.getMeasureValueSize(ChList[j], ref ResultPoint[j], ref TotalResultCount[j]);
                                if (status < 0)
                                {
                                    throw new WGFMULibException(status, "");
                                }

                                SearchPoint[j] = ResultPoint[j] - BlockStart[j][i];
                                if (SearchPoint[j] < 0) SearchPoint[j] = 0;
                                if (SearchPoint[j] > BLockRunCount[j]) SearchPoint[j] = BLockRunCount[j];
                                ResultCount[j] = SearchPoint[j] - PrePoint;
                                if (ResultCount[j] > 0)
                                {
                                    for (k = 0; k < ResultCount[j]; k++)
                                    {
                                        // Times stay as returned here. BiasHold is applied through
                                        // MeasureTimeEach instead, and the save step combines the
                                        // two.
                                        status = WGFMU.getMeasureValue(ChList[j], BlockStart[j][i] + k + PrePoint, ref PatternTime[j][i][k + PrePoint], ref MeasValue[j][i][k + PrePoint]);
                                        if (status < 0)
                                        {
                                            throw new WGFMULibException(status, "");
                                        }
                                    }

                                    

                                    for (k = 0; k < ResultCount[j]; k++)
                                    {
                                        if (k == 0)
                                        {
                                            // Row 0 shows the block's first time minus the first
                                            // measure time, which is the block's start offset.
                                            dataview[j].dataGridViewResult[i, 0].Value = DoubleToTrimedString(PatternTime[j][i][0] - MeasureTimeEach[j][0]);  // from 1.1.10-1
                                        }

                                        // Values go one row lower to leave row 0 for the offset.
                                        dataview[j].dataGridViewResult[i, PrePoint + k + 1].Value = DoubleToTrimedString(MeasValue[j][i][PrePoint + k]);  // from 1.1.10-1

                                    }
                                    UpdateChannelResultsFile(PatternLabels[j][i], PrePoint, ResultCount[j], ref PatternTime[j][i], ref MeasValue[j][i]);
                                    PrePoint = SearchPoint[j];
                                    ResultCount[j] = 0;

                                    if (PrePoint == BLockRunCount[j]) { CompleteFlag[j] = 1; }
                                    else
                                    {
                                        if (PatternNames[j].Length == 0)
                                        {
                                            CompleteFlag[j] = 1;
                                        }
                                        else
                                        {
                                            CompleteFlag[j] = 0;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                CompleteFlag[j] = 1;
                            }
                        }

                        StatusCode = 0;
                        for (j = 0; j < ChList.Length; j++)
                        {
                            StatusCode += CompleteFlag[j];
                        }

                        if (StatusCode == ChList.Length)
                        {
                            AllCheck = 1;
                        }

                        if (WGFMUProgress.AbortStatus == 1)
                        {
                            WGFMUProgress.Close();

                            status = WGFMU.abort();

                            if (status < 0)
                            {
                                throw new WGFMULibException(status, "");
                            }

                            return;
                        }
                    }


                    for (j = 0; j < ChList.Length; j++)
                    {
                        PrePoint = 0;
                        CompleteFlag[j] = 0;
                    }

                    AllCheck = 0;

                }


                WGFMUProgress.Close();




                // Gets the shifted measure times as the time base and the colon labels as column
                // headers.
                NBTISaveResultsToFileByPattern(FileName, ref ChList, ref MeasureTimeEach, ref BlockLabels, ref PatternTime, ref MeasValue);


                // **** Catch  instance of WGFMULibException and  Exception  when error opccurs in this function ******//
            }
            catch (WGFMULibException ex)
            {

                if (ex.Message == "")
                {
                    // ****  WGFMULIB Error  ****//
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);

                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + ex.Message);
                    // ****  WGFMU API Error  ****//

                }

                ErrMsg.Insert(0, FuncName + ":");
                WGFMUProgress.Close();
                this.Close();
                throw new WGFMULibException(ex.StatusCode, ErrMsg.ToString());

            }


            catch (Exception ex)
            {

                ////Close for abnormal handling
                WGFMUProgress.Close();
                this.Close();

                ErrMsg = new StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());

            }


        }


        public void Clear()
        {

            int status = WGFMU.clear();
            // Any nonzero status counts as failure here, while the other methods throw only on a
            // negative status.
            if (status != 0)
            {
                WGFMU.getErrorSize(ref ErrMsgSize);
                ErrMsg = new StringBuilder(ErrMsgSize + 1);
                WGFMU.getError(ErrMsg, ref ErrMsgSize);
                ErrMsg.Insert(0, "Clear:");
                throw new WGFMULibException(status, ErrMsg.ToString());
            }
        }
    }
}
#pragma warning restore 1591
