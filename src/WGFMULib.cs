/*
 * Wraps calls to the WGFMU library, the form controls and result files for a sample application.
 * Each instrument method calls one or more WGFMU functions and turns a nonzero return into a
 * WGFMULibException. Its catch block then builds text in the shared ErrMsg field, prefixed with
 * the method's caller tag, and throws a new WGFMULibException with the same status code. Init
 * opens the session and must run before the channel, measurement and status calls. Close clears,
 * reinitializes and closes that session, and several methods call it themselves on failure. Other
 * methods check a settings file's application section, reset form controls, and write time/value
 * pairs to a grid or to comma-separated files.
 */
namespace WGFMU_SAMPLE_Lib
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Class to provide WGFMU sample application functions.
    /// </summary>
    public partial class WGFMULib
    {
        /// <summary>
        /// Reads lines until one whose trimmed text is "&lt;Application&gt;", then requires the
        /// very next line to equal ApplicationName. For example, "  &lt;Application&gt;" followed
        /// by "MyApp" passes for "MyApp", but "MyApp " fails because the name line is compared
        /// untrimmed. No section line gives WGFMU_SAMPLE_LIB_ERROR, and a section line at the end
        /// of the file gives GENERAL_EXCEPTION_ERROR. The reader is closed before each of these
        /// throws, and the catch passes every exception, file-open errors included, on to the
        /// caller.
        /// </summary>
        public void CheckApplicationType(string ApplicationName, string FileName)
        {
            string ApplicationSectionName = "<Application>";
            string FileRecord = "";
            int ApplicationSectionFound = 0;
            try
            {
                StreamReader sr = new StreamReader(FileName);
                // The loop breaks at the first match, so the reader sits just past the section
                // line and the next ReadLine returns the name line.
                while ((FileRecord = sr.ReadLine()) != null)
                {
                    
                    if(FileRecord.Trim() == ApplicationSectionName)
                    {
                        ApplicationSectionFound = 1;
                        break;
                    }
                }

                if (ApplicationSectionFound != 1)
                {
                    sr.Close();
                    throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "Application section was not found.");
                }

                if ((FileRecord = sr.ReadLine()) != null)
                {
                    // Exact, case-sensitive comparison with no Trim, unlike the section test
                    // above.
                    if (FileRecord != ApplicationName)
                    {
                        sr.Close();
                        throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "Application mismatch. The specified file is not for this application.");
                    }
                }
                else
                {
                    sr.Close();
                    throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, "Application section was not found.");
                }

                sr.Close();

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Resets every supported control on the form through ClearControlSettings. Any failure is
        /// rethrown as GENERAL_EXCEPTION_ERROR, and that error carries only the original
        /// exception's type name, not its message.
        /// </summary>
        public void ClearSettings(Control ApplicationFrom)
        {
            try
            {
                ClearControlSettings(ApplicationFrom);
            }
            catch (Exception e)
            {
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, "Error in SaveSettings: " + e.GetType().FullName);
            }
        }

        /// <summary>
        /// Walks the control tree depth first and puts each recognized control into an empty or
        /// default state. The type tests use exact GetType equality, so a control whose type
        /// derives from TextBox, ComboBox and so on is left unchanged. The method itself only
        /// returns null, so the walk goes on through every control on the form.
        /// </summary>
        private Control ClearControlSettings(Control ApplicationForm)
        {
            int RowId;
            ComboBox pComboBox;
            RadioButton pRadioButton;
            CheckBox pCheckBox;
            DataGridView pDataGridView;
            
            try
            {
                foreach(Control pControl in ApplicationForm.Controls)
                {
                    // A container's children are cleared first, then the container is tested
                    // itself; a Panel, for example, matches none of the types below, so only its
                    // children change.
                    if (pControl.HasChildren)
                    {
                        Control ReturnedControl = ClearControlSettings(pControl);

                        if (ReturnedControl != null)
                        {
                            return ReturnedControl;
                        }
                    }

                    if (pControl.GetType() == typeof(TextBox))
                    {
                        // Text boxes are reset to "0" rather than to an empty string.
                        pControl.Text = "0";
                    }
                    else if (pControl.GetType() == typeof(ComboBox))
                    {
                        pComboBox = (ComboBox)pControl;
                        pComboBox.SelectedIndex = -1;
                    }
                    else if (pControl.GetType() == typeof(RadioButton))
                    {
                        pRadioButton = (RadioButton)pControl;
                        pRadioButton.Checked = false;
                    }
                    else if (pControl.GetType() == typeof(CheckBox))
                    {
                        pCheckBox = (CheckBox)pControl;
                        pCheckBox.Checked = false;
                    }
                    else if (pControl.GetType() == typeof(DataGridView))
                    {
                        pDataGridView = (DataGridView)pControl;

                        // Only the cells in column index 1 are cleared, row by row; the other
                        // columns of each grid keep their values.
                        for (RowId = 0; RowId < pDataGridView.RowCount; RowId++)
                        {
                            pDataGridView[1, RowId].Value = null;
                        }
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Opens the session.  Prepares to use the WGFMU.
        /// </summary>
        public void Init()
        {
            int Result = 0;
            int SessionStatus = 0;
            string Caller = "Init()";
            int ChannelSize = 0;
            string ModList;
            // Builds the resource string from the fields, for example VisaId "GPIB0" and address
            // 18 give "GPIB0::18::INSTR"; the same string is used for the WGFMU session and for
            // the direct gpib query.
            string Id = VisaId + "::" + GpibAddress.ToString() + "::INSTR";

            try
            {
                // When OnLine is not 1 the session, channel and module steps are skipped, and only
                // clear and the optional log file run.
                if (OnLine == 1)
                {
                    // Closing first lets Init be called again on an open session; this result is
                    // overwritten and never checked.
                    Result = WGFMU.closeSession();

                    Result = WGFMU.openSession(Id);

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }

                    // Set only after openSession succeeds, so the catch blocks close the session
                    // only when it was actually opened.
                    SessionStatus = 1;

                    Result = WGFMU.initialize();

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }

                    // Two-step query: first the channel count, then an array of exactly that size
                    // that getChannelIds fills, stored in the ChannelIdList field.
                    Result = WGFMU.getChannelIdSize(ref ChannelSize);

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }

                    ChannelIdList = new int[ChannelSize];

                    Result = WGFMU.getChannelIds(ChannelIdList, ref ChannelSize);

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }

                    // A separate direct connection reads the module list; the reply is split on
                    // ';', so "A;B;C" gives a ModuleList of three entries.
                    gpib.Open(Id);

                    gpib.sendCmd("UNT?");
                    gpib.queryStr(out ModList);
                    gpib.ErrorCheck();

                    gpib.Close();

                    ModuleList = ModList.Split(new char[] { ';' });

                    Result = WGFMU.initialize();

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }
                }

                Result = WGFMU.clear();

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                // The log file opens only when LogEnable is 1, and Close closes it under the same
                // test, so LogEnable must keep its value between Init and Close.
                if (LogEnable == 1)
                {
                    Result = WGFMU.openLogFile(LogFileName);

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }
                }
            }
            catch (WGFMULibException e)
            {
                // gpib.Close runs on every failure path, including failures before gpib.Open was
                // reached.
                if (SessionStatus == 1)
                {
                    WGFMU.closeSession();
                }
                gpib.Close();

                // An empty message means the status came from a WGFMU call, so the text is fetched
                // from the library: getErrorSize gives the length and getError fills a buffer one
                // larger.
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                // With a library error the result is "Init():" plus the library text; with a
                // message such as "abc" it becomes "Init()::abc", because a colon was already
                // prepended.
                ErrMsg.Insert(0, Caller + ":");
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                // Any other exception is reported as GENERAL_EXCEPTION_ERROR with text such as
                // "Init() : System.IO.IOException : message".
                if (SessionStatus == 1)
                {
                    WGFMU.closeSession();
                }
                gpib.Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }
        
        /// <summary>
        /// Closes the log file when LogEnable is 1, then runs clear, initialize and closeSession in
        /// that order. Every return code is ignored, so each step runs even when an earlier one
        /// fails, and no exception is raised from the status values. The failure paths of several
        /// methods call this, so after such a failure Init must run again.
        /// </summary>
        public void Close()
        {
            int Result = 0;

            if (LogEnable == 1)
            {
                Result = WGFMU.closeLogFile();
            }

            Result = WGFMU.clear();
            Result = WGFMU.initialize();
            Result = WGFMU.closeSession();
        }

        /// <summary>
        /// Executes the self-calibration
        /// </summary>
        public void SelfCalibration(ref int Result, out string Message, ref int Size)
        {
            int Rslt = 0;
            int SessionStatus = 0;
            string Caller = "Selfcalibration()";

            StringBuilder ResultMessage = new StringBuilder(257);

            try
            {
                // Result and Size are passed through by reference and filled by the library, while
                // Rslt is the call's own status; Message is assigned only on success, because
                // every failure leaves by a throw.
                Rslt = WGFMU.doSelfCalibration(ref Result, ResultMessage, ref Size);

                if (Rslt != 0)
                {
                    throw new WGFMULibException(Rslt, "");
                }

                Message = ResultMessage.ToString();
            }
            catch(WGFMULibException e)
            {
                // Neither catch here calls Close, so a failed self-calibration leaves the session
                // open, unlike SetupChannel and the methods after it.
                if(SessionStatus == 1)
                {
                    WGFMU.closeSession();
                }

                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch(Exception e)
            {
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Executes the self-test
        /// </summary>
        public void SelfTest(ref int Result, out string Message, ref int Size)
        {
            int Rslt = 0;
            int SessionStatus = 0;
            string Caller = "Selftest()";

            StringBuilder ResultMessage = new StringBuilder(257);

            try
            {
                // Same pattern as SelfCalibration: Result and Size come back from the library,
                // Message is set only on success, and a failure leaves the session open.
                Rslt = WGFMU.doSelfTest(ref Result, ResultMessage, ref Size);

                if (Rslt != 0)
                {
                    throw new WGFMULibException(Rslt, "");
                }

                Message = ResultMessage.ToString();
            }
            catch (WGFMULibException e)
            {
                if (SessionStatus == 1)
                {
                    WGFMU.closeSession();
                }

                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch(Exception e)
            {
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Setup the WGMFU
        /// </summary>
        /// <param name="ChNumber">Channel number to connect</param>
        /// <param name="OperationMode">Operation mode</param>
        /// <param name="MeasurementMode">Measurement mode</param>
        /// <param name="IMeasurementRange">Current measurement range</param>
        public void SetupChannel(int ChNumber, int OperationMode, int ForceRange, int MeasurementMode, int IMeasurementRange, int VMeasurementRange, int MeasurementEnable, double HwSkew)
        {
            int Result = 0;
            string Caller = "SetupChannel()";

            try
            {
                // Settings are applied in a fixed order, and each failure stops at once, so
                // settings applied before the failing call stay on the channel.
                Result = WGFMU.setOperationMode(ChNumber, OperationMode);

                if(Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                Result = WGFMU.setForceVoltageRange(ChNumber, ForceRange);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                Result = WGFMU.setMeasureMode(ChNumber, MeasurementMode);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                Result = WGFMU.setMeasureCurrentRange(ChNumber, IMeasurementRange);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                // The voltage measurement range is set only for MeasurementMode 4000; for any
                // other mode VMeasurementRange is ignored.
                if(MeasurementMode == 4000)
                {
                    Result = WGFMU.setMeasureVoltageRange(ChNumber, VMeasurementRange);

                    if (Result != 0)
                    {
                        throw new WGFMULibException(Result, "");
                    }
                }

                // The same HwSkew value is used as both the force delay and the measure delay.
                Result = WGFMU.setForceDelay(ChNumber, HwSkew);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }

                Result = WGFMU.setMeasureDelay(ChNumber, HwSkew);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }
            }
            catch (WGFMULibException e)
            {
                // The library error text is read here, before Close runs its clear, initialize and
                // closeSession calls.
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                // In this path Close runs before the message is built.
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Connect or disconnect channel
        /// </summary>
        /// <param name="ChNum">Channel number to connect or disconnect</param>
        /// <param name="Status">Switch to connect or diconnect, 1 = connect, 0 = disconnect, 2 = disconnect channel when the measurement finished</param>
        public void ConnectChannesl(int ChNum, int Status)
        {
            int Result = 0;
            string Caller = "ConnectChannel()";

            try
            {
                // Any Status outside 0 to 2 throws with code -1 and a message, so the catch uses
                // that text rather than querying the library; Status 5, for example, gives
                // "ConnectChannel()::Status must be 0 or 1", and Close runs.
                if( (Status != 0) && (Status != 1) && (Status != 2) )
                {
                    Result = -1;
                    throw new WGFMULibException(Result, "Status must be 0 or 1");
                }

                // Status 2 calls nothing and leaves Result at 0, so it returns without error.
                if (Status == 1)
                {
                    Result = WGFMU.connect(ChNum);
                }
                else if (Status == 0)
                {
                    Result = WGFMU.disconnect(ChNum);
                }
                else if (Status == 2)
                {
                    // do nothing
                }

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                // Any failure here closes the whole session, so the caller must run Init again
                // before connecting another channel.
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        public void UpdateChannel(int ChNum)
        {
            int Result = 0;
            string Caller = "UpdateChannel()";

            try
            {
                // A failed update closes the session through the catch blocks below.
                Result = WGFMU.updateChannel(ChNum);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Execute the measurement
        /// </summary>
        public void ExecuteMeasurement()
        {
            int Result = 0;
            string Caller = "ExecuteMeasurement()";

            try
            {
                // A failed execute closes the session, so the measured data cannot be read
                // afterwards without a new Init.
                Result = WGFMU.execute();

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Writes entries Index to Index+Size-1 into the grid, with channel ChIndex using columns
        /// ChIndex*2 for time and ChIndex*2+1 for value. For example, ChIndex 2, Index 10 and Size
        /// 5 fill columns 4 and 5 of rows 10 to 14. The grid must already have those rows and
        /// columns, and both arrays must hold at least Index+Size entries, since they are indexed
        /// by absolute row.
        /// </summary>
        private void AddDataToDatagridView(WGFMU_SAMPLE_Lib.DATAVIEW dtv, int ChIndex, int Index, int Size, ref double[] Time, ref double[] MeasuredData)
        {
            int i;

            string Caller = "AddDataToDatagridView()";

            try
            {
                for (i = Index; i < (Index + Size); i++)
                {
                    dtv.dataGridViewResult[ChIndex * 2, i].Value = DoubleToTrimedString(Time[i]);
                    // The "E" format gives six decimals and a three-digit exponent in the current
                    // culture, so 0.002 shows as "2.000000E-003", while times use the
                    // culture-invariant DoubleToTrimedString.
                    dtv.dataGridViewResult[(ChIndex * 2) + 1, i].Value = MeasuredData[i].ToString("E");
                }

                Application.DoEvents(); // Data grid might not be fully displayed
                Application.DoEvents(); // Do some more, a bit safer.
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }
        // ---------------------------------------------------------------------------------
        private void UpdateChannelResultsFile(string FileName,
int           Index,
int           Size,
                                  ref double[]  Time,
                                  ref double[]  MeasuredData)
        {

            int i;
            string DataStr;
            FileStream fs;
            StreamWriter sw = null;
            string Caller = "UpdateChannnelResultsFile()";

            try
            {
                // Index 0 marks the first chunk, so the file is created or truncated; later chunks
                // append. Calls for one file must therefore start at Index 0 and go on in order,
                // or earlier rows are lost.
                if (Index == 0)
                {
                    // FileShare.ReadWrite lets other readers open the file while chunks are still
                    // being written.
                    fs = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }
                else
                {
                    fs = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }

                sw = new StreamWriter(fs);

                for (i = Index; i < (Index + Size); i++)

                {
                    // Each line holds time and value, for example "1.5E-06,2.000000E-003".
                    DataStr = DoubleToTrimedString(Time[i]) + "," + MeasuredData[i].ToString("E");
                    sw.WriteLine(DataStr);
                }

                sw.Close();
                fs.Close();
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
            finally
            {
                // The finally block closes the writer on the failure paths as well, so the file
                // handle is released even when a write throws.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Add current test result to test result file
        /// </summary>
        private void AddResultstoTestResultFile(string FileName,
            ref int[] ChannelList,
  ref int[] MeasuredDataSize,
            ref double[][] Time,
            ref double[][] MeasuredData)
        {
            // Appends one "<Results>" block with one time/value column pair per channel.
            // ChannelList, Time and MeasuredData are read in parallel by channel index. The row
            // count is the largest entry in MeasuredDataSize, and a channel whose Time array is
            // shorter than the row index gets "0,0,". For example, channels {101,102} with 3 and 2
            // points give the header "101 Time (s),101 Value,102 Time (s),102 Value," and three
            // rows, the last ending "0,0,".
            int MaxMeasurementDataSize = 0;
            int i, j;
            string DataStr = "";
            // The file is opened before the try block, so an error opening it reaches the caller
            // as the original exception, without the wrapping or the Close call below.
            FileStream fs = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);
            string Caller = "SaveResultsToFile()";

            try
            {
                for (i = 0; i < MeasuredDataSize.Length; i++)
                {
                    if (MeasuredDataSize[i] > MaxMeasurementDataSize)
                    {
                        MaxMeasurementDataSize = MeasuredDataSize[i];
                    }
                }

                sw.WriteLine("<Results>");

                DataStr = "";

                for (i = 0; i < ChannelList.Length; i++)
                {
                    DataStr = DataStr + ChannelList[i].ToString() + " Time (s),"
                                         + ChannelList[i].ToString() + " Value,";
                }

                sw.WriteLine(DataStr);

                for (i = 0; i < MaxMeasurementDataSize; i++)
                {
                    DataStr = "";

                    for (j = 0; j < ChannelList.Length; j++)
                    {
                        if (i < Time[j].Length)
                        {
                            // Every field ends in a comma, so each data line and the header carry
                            // a trailing comma.
                            DataStr = DataStr + DoubleToTrimedString(Time[j][i]) + "," + MeasuredData[j][i].ToString("E") + ",";
                        }
                        else
                        {
                            DataStr = DataStr + "0,0,";
                        }
                    }

                    sw.WriteLine(DataStr);
                }

                sw.WriteLine("</Results>");
                sw.Close();
                fs.Close();
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                Close();
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                Close();
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Return the execution time information
        /// </summary>
        /// <param name="ElapsedTime">Elapsed time so far</param>
        /// <param name="TotalTime">Estimated total execution time</param>
        public void GetTimeInfo(ref double ElapsedTime, ref double TotalTime)
        {
            // getStatus also returns a measurement status, which is discarded here; only the two
            // times go back to the caller.
            int MeasurementStatus = 0;
            int Result = 0;
            string Caller = "GetTimeInfo()";

            try
            {
                Result = WGFMU.getStatus(ref MeasurementStatus, ref ElapsedTime, ref TotalTime);

                if (Result != 0)
                {
                    throw new WGFMULibException(Result, "");
                }
            }
            catch (WGFMULibException e)
            {
                if (e.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + e.Message);
                }

                ErrMsg.Insert(0, Caller + ":");
                // No Close on this path, so a failed status query leaves the session open.
                throw new WGFMULibException(e.StatusCode, ErrMsg.ToString());
            }
            catch (Exception e)
            {
                this.ErrMsg = new StringBuilder(Caller + " : " + e.GetType().FullName + " : " + e.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// Formats a value in scientific notation without trailing zeros in the mantissa, whatever
        /// the culture. For example 1.5e-6 gives "1.5E-06" and 0 gives "0E+00".
        /// </summary>
        private string DoubleToTrimedString(double Value)
        {
            // Up to fifteen mantissa decimals are kept and rounded beyond that; "E+00" forces a
            // signed exponent of at least two digits, so 1e-100 gives "1E-100".
            return Value.ToString("0.###############E+00", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
