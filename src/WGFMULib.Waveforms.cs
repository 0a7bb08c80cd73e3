/*
 * Builds named voltage patterns for the WGFMU instrument library from a few timing and level
 * parameters: steps, staircase, ramp and pulse sweeps, single pulses, DC levels and arbitrary
 * point lists. Each builder checks its own parameters first. It then calls WGFMU.createPattern
 * with the starting voltage and appends segments in time order with WGFMU.addVector or
 * WGFMU.setVectors, leaving out each optional segment shorter than 9.99e-09 s. A failed check or a
 * nonzero library status becomes a WGFMULibException. The catch blocks then fill the ErrMsg field
 * shared with the rest of the partial class, call Close and throw a new WGFMULibException whose
 * message starts with the builder's name.
 */
using System;

namespace WGFMU_SAMPLE_Lib
{
    public partial class WGFMULib
    {
        /// <summary>
        /// Create step waveform
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="InitV">Initial voltage [V]</param>
        /// <param name="InitHold">Initial hold time [s]</param>
        /// <param name="InitToBaseTransient">Rising or falling transient time [s] from the initial voltage to the offset voltage</param>
        /// <param name="BaseV">Offset voltage [V]</param>
        /// <param name="BaseHold">Offset hold time [s]</param>
        /// <param name="BaseToSourceTransient">Rising or falling transient time [s] from the offset voltage to the constant voltage</param>
        /// <param name="SourceV">Constant voltage [V]</param>
        /// <param name="SourceDuration">Duration [s] of the constant voltage.</param>
        /// <param name="SourceToTermTransient">Rising or falling transient time [s] from the constant voltage to the termination voltage</param>
        /// <param name="TermV">Voltage [V] after transient termination</param>
        /// <param name="TermHold">Termination hold time [s]</param>
        public void CreateStepWaveform(string PatternName, double InitV, double InitHold, double InitToBaseTransient, double BaseV, double BaseHold, double BaseToSourceTransient, double SourceV, double SourceDuration, double SourceToTermTransient, double TermV, double TermHold)
        {
            // StatusCode is set to -1 for a check made in this method and to the library's return
            // value otherwise; the catch block passes it on through the exception.
            int StatusCode = 0;
            string FuncName = "CreateStepWaveform";
            int WaveNum;
            double RestTime;
            int i;
            try
            {
                // A transient shorter than 9.99e-09 s is not added at all (see the guards below),
                // so between two different levels the following hold vector would have to carry
                // the change of level. This check refuses that case with status -1 instead. Equal
                // levels may have a zero transient, since nothing has to change. The same rule is
                // applied to the two later transients.
                if ((InitToBaseTransient < 9.99e-09) && (InitV != BaseV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                if ((BaseToSourceTransient < 9.99e-09) && (BaseV != SourceV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                if ((SourceToTermTransient < 9.99e-09) && (SourceV != TermV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }

                // The pattern begins at InitV, and every vector below is appended after the
                // previous one. A nonzero status is rethrown with an empty message, which tells
                // the catch block to take the text from the library's error buffer rather than
                // from the exception.
                StatusCode = WGFMU.createPattern(PatternName, InitV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                // Segments shorter than 9.99e-09 s are skipped rather than sent, so passing 0 for
                // a hold time simply drops that hold from the pattern. The same guard sits before
                // every optional vector in this file.
                if (InitHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitHold, InitV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                // A vector whose voltage differs from the level before it forms the transient.
                // Vectors that repeat the current level, such as BaseHold below, form the holds.
                if (InitToBaseTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitToBaseTransient, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (BaseHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, BaseHold, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (BaseToSourceTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, BaseToSourceTransient, SourceV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                // Durations up to 10010 s go out as one vector. Longer ones are split into full
                // 10010 s vectors plus a remainder, so that no single addVector call is given more
                // than 10010 s. Exactly 10010 s still takes this first branch.
                if (SourceDuration <= 10010.0)
                {
                    if (SourceDuration >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, SourceDuration, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                else
                {
                    // Example: SourceDuration = 25000 gives WaveNum = 2 and RestTime = 25000 -
                    // 20020 = 4980, so three vectors of 10010, 10010 and 4980 s are added, all at
                    // SourceV.
                    WaveNum = (int)Math.Floor(SourceDuration / 10010.0);
                    RestTime = SourceDuration - 10010.0 * WaveNum;
                    for (i = 0; i < WaveNum; i++)
                    {
                        StatusCode = WGFMU.addVector(PatternName, 10010.0, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                    // The remainder can be zero or a rounding crumb. For example, SourceDuration =
                    // 20020 gives RestTime = 0, and such a remainder is skipped by the usual
                    // 9.99e-09 s guard.
                    if (RestTime >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, RestTime, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                // The pattern ends at TermV. When both this transient and TermHold are below the
                // threshold it ends at SourceV instead, which the check at the top permits only
                // when SourceV equals TermV.
                if (SourceToTermTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, SourceToTermTransient, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (TermHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TermHold, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                // An empty message marks a failed library call, and its text is read from the
                // library with getErrorSize and getError. A non-empty message comes from a check
                // in this method and gets a ':' in front of it. Either way the function name is
                // then put in front. A failed check therefore gives "CreateStepWaveform::
                // Transient between the different levels must not be 0 sec."
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    // The buffer is sized from the library's reported length plus one before
                    // getError fills it. ErrMsg and ErrMsgSize are fields of the partial class, so
                    // each failure overwrites whatever an earlier one left there.
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                // Close runs before the rethrow, so the caller receives the exception only after
                // Close has been called. If Close itself throws, that exception propagates in
                // place of this one.
                Close();

                // The new exception keeps the original status code: -1 for a failed check, the
                // library's code otherwise. It carries the assembled message. Because it is thrown
                // from a catch block, the catch (Exception) clause below does not catch it again.
                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception other than WGFMULibException thrown in the try block lands here,
                // and Close again runs before the new exception is built.
                Close();
                // The message keeps the full type name, as in "CreateStepWaveform :
                // System.NullReferenceException : ...", and the status becomes
                // GENERAL_EXCEPTION_ERROR. The caught exception object itself is not handed to the
                // new exception, only its type name and message.
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create sweep waveform (step type)
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="InitV">Initial voltage [V]</param>
        /// <param name="InitHold">Initial hold time</param>
        /// <param name="InitToStartTransient">Rising or falling transient time [s] from the initial voltage to the start voltage for sweep</param>
        /// <param name="SweepHold">Holding time [s] after an initial voltage is swept to the start voltage</param>
        /// <param name="StartV">Start voltage [V] for sweep</param>
        /// <param name="StopV">Stop voltage [V] for sweep</param>
        /// <param name="StepNum">Step point number</param>
        /// <param name="StepRise">Rising or falling transient time [s] for each step</param>
        /// <param name="StepDuration">Duration time [s] after each step</param>
        /// <param name="TerminationDelay">Duration time [s] after current spot voltage is swept to the stop voltage </param>
        /// <param name="SourceToTermTransient">Rising or falling transient time [s] from the stop voltage to the termination voltage</param>
        /// <param name="TermV">Voltage [V] after transient termination</param>
        /// <param name="TermHold">Termination hold time [s]</param>
        public void CreateStairecaseSweepWaveform(string PatternName, double InitV, double InitHold, double InitToStartTransient, double SweepHold,double StartV, double StopV, int StepNum, double StepRise,double StepDuration, double TerminationDelay, double SourceToTermTransient, double TermV, double TermHold)
        {
            int StatusCode = 0;
            int i;
            string FuncName = "CreateStairecaseSweepWaveform";
            double StepOffset;
            double Forcev = 0;

            try
            {
                // Only the transients into and out of the sweep are checked. StepRise is not: when
                // it is below 9.99e-09 s, each step's rise vector is dropped and the StepDuration
                // vector carries the change of level instead.
                if ((InitToStartTransient < 9.99e-09) && (InitV != StartV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                if ((SourceToTermTransient < 9.99e-09) && (StopV != TermV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                StatusCode = WGFMU.createPattern(PatternName, InitV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (InitHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitHold, InitV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (InitToStartTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitToStartTransient, StartV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                // SweepHold keeps StartV before the first step, after the optional
                // InitToStartTransient has reached it.
                if (SweepHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, SweepHold, StartV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }

                // The step is spread over StepNum - 1 intervals so that the last level equals
                // StopV. Example: StartV = 0, StopV = 1 and StepNum = 5 give an offset of 0.25 and
                // levels 0, 0.25, 0.5, 0.75, 1.0. A single step stays at StartV.
                StepOffset = (StepNum > 1) ? (StopV - StartV) / (StepNum - 1) : 0;
                // Each step is a rise vector to Forcev followed by a StepDuration hold at Forcev.
                // Step i = 0 targets StartV, which the pattern already holds, so its rise vector
                // does not change the level, and the visible rises start at i = 1.
                for (i = 0; i < StepNum; i++)
                {
                    Forcev = StartV + StepOffset * i;
                    if (StepRise >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, StepRise, Forcev);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                    if (StepDuration >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, StepDuration, Forcev);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                // Forcev keeps the last step's level: StopV when StepNum > 1, or StartV when
                // StepNum = 1. When StepNum is 0 or less the loop adds nothing and Forcev keeps
                // its initial 0, so this delay is then held at 0 V.
                if (TerminationDelay >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TerminationDelay, Forcev);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }

                if (SourceToTermTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, SourceToTermTransient, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (TermHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TermHold, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                // Errors are reported as in CreateStepWaveform, with
                // CreateStairecaseSweepWaveform, spelled as in the method name, as the prefix.
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");
                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create sweep waveform (ramp type)
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="InitV">Initial voltage [V]</param>
        /// <param name="InitHold">Initial hold time</param>
        /// <param name="InitToStartTransient">Rising or falling transient time [s] from the initial voltage to the start voltage for sweep</param>
        /// <param name="SweepHold">Holding time [s] after an initial voltage is swept to the start voltage</param>
        /// <param name="StartV">Start voltage [V] for sweep</param>
        /// <param name="StopV">Stop voltage [V] for sweep</param>
        /// <param name="StepNum">Step number</param>
        /// <param name="StepDuration">Duration time [s] after each step</param>
        /// <param name="TerminationDelay">Duration time [s] after current spot voltage is swept to the stop voltage </param>
        /// <param name="SourceToTermTransient">Rising or falling transient time [s] from the stop voltage to the termination voltage</param>
        /// <param name="TermV">Voltage [V] after transient termination</param>
        /// <param name="TermHold">Termination hold time [s]</param>
        public void CreateRampSweepWaveform(string PatternName, double InitV, double InitHold,double InitToStartTransient, double SweepHold,double StartV, double StopV, int StepNum, double StepDuration, double TerminationDelay, double SourceToTermTransient, double TermV, double TermHold)
        {
            int StatusCode = 0;
            int i;
            string FuncName = "CreateRampSweepWaveform";
            double StepOffset;
            double Forcev = 0;

            try
            {
                // Unlike the staircase, there is no separate rise per step. Each StepDuration
                // vector both moves to the next level and lasts StepDuration, so only the two
                // outer transients need the non-zero check.
                if ((InitToStartTransient < 9.99e-09) && (InitV != StartV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                if ((SourceToTermTransient < 9.99e-09) && (StopV != TermV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                StatusCode = WGFMU.createPattern(PatternName, InitV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (InitHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitHold, InitV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (InitToStartTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitToStartTransient, StartV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (SweepHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, SweepHold, StartV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }

                // The division is by StepNum, not StepNum - 1, because StartV is already in place
                // before the loop. For example, StartV = 0, StopV = 1 and StepNum = 4 give an
                // offset of 0.25 and targets 0.25, 0.5, 0.75 and 1.0: four StepDuration segments
                // from 0 to 1.
                StepOffset = (StopV - StartV) / StepNum;
                // The loop runs from i = 1 to StepNum, so the last target is StartV + StepOffset *
                // StepNum = StopV.
                for (i = 1; i <= StepNum; i++)
                {
                    Forcev = StartV + StepOffset * i;
                    // When StepDuration is below 9.99e-09 s no vector is added, but Forcev still
                    // advances to StopV. The TerminationDelay vector that follows then moves
                    // straight from StartV to StopV.
                    if (StepDuration >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, StepDuration, Forcev);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                // The delay holds the final ramp level, which is StopV after a full loop.
                if (TerminationDelay >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TerminationDelay, Forcev);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }

                if (SourceToTermTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, SourceToTermTransient, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (TermHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TermHold, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");
                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create sweep waveform (Pulse type)
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="InitV">Initial voltage [V]</param>
        /// <param name="InitHold">Initial hold time [s]</param>
        /// <param name="InitToBaseTransient">Rising or falling transient time [s] from the initial voltage to the offset voltage</param>
        /// <param name="BaseV">Offset voltage [V]</param>
        /// <param name="BaseHold">Offset hold time [s]</param>
        /// <param name="StartV">Start voltage [V] for sweep</param>
        /// <param name="StopV">Stop voltage [V] for sweep</param>
        /// <param name="StepNum">Step point number</param>
        /// <param name="Period">Pulse period [s]</param>
        /// <param name="Delay">Pulse delay [s]</param>
        /// <param name="Width">Pulse width [s]</param>
        /// <param name="RiseTime">Rising time [s] of the pulse signal</param>
        /// <param name="FallTime">Falling time [s] of the pulse signal</param>
        /// <param name="TerminationDelay">Duration time [s] after current spot voltage is swept to the stop voltage </param>
        /// <param name="BaseToTermTransient">Rising or falling transient time [s] from the offset voltage to the termination voltage</param>
        /// <param name="TermV">Voltage [V] after transient termination</param>
        /// <param name="TermHold">Termination hold time [s]</param>
        public void CreatePulseSweepWaveform(string PatternName, double InitV, double InitHold, double InitToBaseTransient, double BaseV, double BaseHold, double StartV, double StopV, int StepNum,  double Period, double Delay, double Width, double RiseTime, double FallTime, double TerminationDelay, double BaseToTermTransient, double TermV, double TermHold)
        {
            int StatusCode = 0;
            string FuncName = "CreatePulseSweepWaveform";
            double StepOffset = 0;
            int i;
            double SweepV = 0;
            double PreBaseTime = 0;
            double PreTopTime = 0;
            double TopTime = 0;
            double PostTopTime = 0;
            double PostBaseTime = 0;
            try
            {
                if ((InitToBaseTransient < 9.99e-09) && (InitV != BaseV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                if ((BaseToTermTransient < 9.99e-09) && (BaseV != TermV))
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, " Transient between the different levels must not be 0 sec.");
                }
                // The rise and fall vectors inside each pulse are added without the 9.99e-09 s
                // guard. These two checks are what keeps them from reaching addVector with a
                // shorter time.
                if (RiseTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Rise time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                if (FallTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Fall time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                // Width counts from the start of the rise, so TopTime = Width - RiseTime below,
                // and this check keeps it from going negative. Width equal to RiseTime leaves no
                // flat top, since the zero TopTime is then skipped.
                if (Width < RiseTime)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "The pulse width must be larger than the rise time. ");
                }
                // This keeps PostBaseTime = Period - (Delay + Width + FallTime) from going
                // negative. Equality is allowed and leaves no base time after the fall, so the
                // next pulse's delay follows the fall directly.
                if (Delay + Width + FallTime > Period)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Delay + pulse width + fall time msut be smaller than the pulse period. ");
                }

                // The pattern begins at InitV and reaches BaseV, the level every pulse starts and
                // ends on, before the first pulse.
                StatusCode = WGFMU.createPattern(PatternName, InitV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (InitHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitHold, InitV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (InitToBaseTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, InitToBaseTransient, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (BaseHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, BaseHold, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                // One period splits into five segments that add up to Period. Example: Period =
                // 1e-6, Delay = 1e-7, Width = 5e-7, RiseTime = 1e-7 and FallTime = 1e-7 give 1e-7
                // at base, 1e-7 rise, 4e-7 top, 1e-7 fall and 3e-7 at base, which is 1e-6 in all.
                PreBaseTime = Delay;
                PreTopTime = RiseTime;
                TopTime = Width - RiseTime;
                PostTopTime = FallTime;
                PostBaseTime = Period - (Delay + Width + FallTime);
                // As in the staircase, the division is by StepNum - 1, so the first pulse reaches
                // StartV and the last reaches StopV. A single pulse reaches StartV.
                StepOffset = (StepNum > 1) ? (StopV - StartV) / (StepNum - 1) : 0;
                // Each step adds one full period. For example, StepNum = 3, StartV = 1 and StopV =
                // 2 give an offset of 0.5 and pulses that reach 1, 1.5 and 2 V, each returning to
                // BaseV before the next.
                for (i = 0; i < StepNum; i++)
                {
                    SweepV = StartV + StepOffset * i;
                    if (PreBaseTime >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, PreBaseTime, BaseV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                    // The rise vector runs from BaseV to this pulse's SweepV over RiseTime and is
                    // always added, as the checks above guarantee a valid time.
                    StatusCode = WGFMU.addVector(PatternName, PreTopTime, SweepV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                    if (TopTime >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, TopTime, SweepV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                    // The fall back to BaseV closes every pulse, so each period ends on BaseV
                    // whatever SweepV was.
                    StatusCode = WGFMU.addVector(PatternName, PostTopTime, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                    if (PostBaseTime >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, PostBaseTime, BaseV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                // After the last pulse the pattern is already at BaseV, so this delay is a hold at
                // BaseV. This is why the last transient is checked against BaseV rather than
                // StopV.
                if (TerminationDelay >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TerminationDelay, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (BaseToTermTransient >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, BaseToTermTransient, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                if (TermHold >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TermHold, TermV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create single pulse waveform
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="BaseV">Voltage [V] before/after the pulse</param>
        /// <param name="TopV">Top voltage [V] of the pulse signal</param>
        /// <param name="Period">Pulse period [s]</param>
        /// <param name="Delay">Pulse delay [s]</param>
        /// <param name="Width">Pulse width [s]</param>
        /// <param name="RiseTime">Rising time [s] of the pulse signal</param>
        /// <param name="FallTime">Falling time [s] of the pulse signal</param>
        public void CreateSinglePulseWaveform(string PatternName, double BaseV, double TopV, double Period, double Delay, double Width, double RiseTime, double FallTime)
        {
            int StatusCode = 0;
            string FuncName = "CreateSinglePulseWaveform";
            double PreBaseTime = 0;
            double PreTopTime = 0;
            double TopTime = 0;
            double PostTopTime = 0;
            double PostBaseTime = 0;
            try
            {
                // These are the same four checks as in the pulse sweep, for the same reasons: the
                // rise and fall vectors below are added without a guard, and TopTime and
                // PostBaseTime must not be negative.
                if (RiseTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Rise time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                if (FallTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Fall time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                if (Width < RiseTime)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "The pulse width must be larger than the rise time. ");
                }
                if (Delay + Width + FallTime > Period)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Delay + pulse width + fall time msut be smaller than the pulse period. ");
                }

                // The pattern starts directly at BaseV, with no initial level, hold or
                // termination. It therefore lasts one Period, less any segment shorter than
                // 9.99e-09 s that is skipped.
                StatusCode = WGFMU.createPattern(PatternName, BaseV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                // Example: BaseV = 0, TopV = 1, Period = 1e-5, Delay = 0, Width = 2e-6 and rise
                // and fall of 1e-7 give vectors of 1e-7 s to 1 V, 1.9e-6 s at 1 V, 1e-7 s to 0 V
                // and 7.9e-6 s at 0 V. The zero Delay is skipped.
                PreBaseTime = Delay;
                PreTopTime = RiseTime;
                TopTime = Width - RiseTime;
                PostTopTime = FallTime;
                PostBaseTime = Period - (Delay + Width + FallTime);

                if (PreBaseTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, PreBaseTime, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                StatusCode = WGFMU.addVector(PatternName, PreTopTime, TopV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (TopTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TopTime, TopV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                StatusCode = WGFMU.addVector(PatternName, PostTopTime, BaseV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (PostBaseTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, PostBaseTime, BaseV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create single pulse waveform with different voltages before and after the pulse
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="BaseVBefore">Voltage [V] before the pulse</param>
        /// <param name="BaseVAfter">Voltage [V] after the pulse</param>
        /// <param name="TopV">Top voltage [V] of the pulse signal</param>
        /// <param name="Period">Pulse period [s]</param>
        /// <param name="Delay">Pulse delay [s]</param>
        /// <param name="Width">Pulse width [s]</param>
        /// <param name="RiseTime">Rising time [s] of the pulse signal</param>
        /// <param name="FallTime">Falling time [s] of the pulse signal</param>
        public void CreateSingleFlashWaveform(string PatternName, double BaseVBefore, double BaseVAfter, double TopV, double Period, double Delay, double Width, double RiseTime, double FallTime)
        {
            int StatusCode = 0;
            string FuncName = "CreateSingleFlashWaveform";
            double PreBaseTime = 0;
            double PreTopTime = 0;
            double TopTime = 0;
            double PostTopTime = 0;
            double PostBaseTime = 0;
            try
            {
                if (RiseTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Rise time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                if (FallTime < 9.99e-09)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Fall time must be larger than " + (9.99e-09).ToString("E") + " s.");
                }
                if (Width < RiseTime)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "The pulse width must be larger than the rise time. ");
                }
                if (Delay + Width + FallTime > Period)
                {
                    StatusCode = -1;
                    throw new WGFMULibException(StatusCode, "Delay + pulse width + fall time msut be smaller than the pulse period. ");
                }

                // The pattern starts at BaseVBefore and ends at BaseVAfter. Apart from the level
                // after the fall, its segments and checks match CreateSinglePulseWaveform.
                StatusCode = WGFMU.createPattern(PatternName, BaseVBefore);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                PreBaseTime = Delay;
                PreTopTime = RiseTime;
                TopTime = Width - RiseTime;
                PostTopTime = FallTime;
                PostBaseTime = Period - (Delay + Width + FallTime);
                if (PreBaseTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, PreBaseTime, BaseVBefore);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                StatusCode = WGFMU.addVector(PatternName, PreTopTime, TopV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (TopTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, TopTime, TopV);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
                // The fall goes straight from TopV to BaseVAfter over FallTime, so the level after
                // the pulse can differ from the level before it without any extra transient.
                StatusCode = WGFMU.addVector(PatternName, PostTopTime, BaseVAfter);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                // PostBaseTime holds BaseVAfter until the period ends.
                if (PostBaseTime >= 9.99e-09)
                {
                    StatusCode = WGFMU.addVector(PatternName, PostBaseTime, BaseVAfter);
                    if (StatusCode != 0)
                    {
                        throw new WGFMULibException(StatusCode,"");
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create dc waveform
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="SourceV">DC voltage [V]</param>
        /// <param name="SourceDuration">Duration [s] of the DC voltage.</param>
        public void CreateDcWaveForm(string PatternName, double SourceV, double SourceDuration)
        {
            int StatusCode = 0;
            // The error prefix is spelled CreateDcWaveform, with a lower-case f, unlike the method
            // name; this matters when searching messages for it.
            string FuncName = "CreateDcWaveform";
            int WaveNum;
            double RestTime;
            int i;
            try
            {

                // The pattern starts at SourceV and every vector below stays at SourceV, so the
                // output is flat. A SourceDuration below 9.99e-09 s adds no vector and leaves a
                // pattern holding only its initial voltage.
                StatusCode = WGFMU.createPattern(PatternName, SourceV);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                if (SourceDuration <= 10010.0)
                {
                    if (SourceDuration >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, SourceDuration, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
                else
                {
                    // This is the same split as in CreateStepWaveform. For example, SourceDuration
                    // = 10010.5 gives WaveNum = 1 and RestTime = 0.5, so vectors of 10010 and 0.5
                    // s are added.
                    WaveNum = (int)Math.Floor(SourceDuration / 10010.0);
                    RestTime = SourceDuration - 10010.0 * WaveNum;
                    for (i = 0; i < WaveNum; i++)
                    {
                        StatusCode = WGFMU.addVector(PatternName, 10010.0, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                    if (RestTime >= 9.99e-09)
                    {
                        StatusCode = WGFMU.addVector(PatternName, RestTime, SourceV);
                        if (StatusCode != 0)
                        {
                            throw new WGFMULibException(StatusCode,"");
                        }
                    }
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
        /// <summary>
        /// Create ALWG waveform
        /// </summary>
        /// <param name="PatternName">Waveform name</param>
        /// <param name="Time">Time array</param>
        /// <param name="Level">Voltage array</param>
        public void CreateALWGWaveform(string PatternName, ref double[] Time, ref double[] Level)
        {
            int Count;
            int StatusCode = 0;
            string FuncName = "CreateALWGWaveform";

            try
            {
                // Count is taken from Time alone, so Level needs at least as many entries, with
                // each Time[i] paired with Level[i]. No 9.99e-09 s guard or 10010 s splitting is
                // applied here, so the values reach the library as given.
                Count = Time.Length;
                // Level[0] serves both as the initial voltage and as the target of the first
                // vector. An empty Level array throws IndexOutOfRangeException here, which the
                // general catch turns into GENERAL_EXCEPTION_ERROR after calling Close.
                StatusCode = WGFMU.createPattern(PatternName, Level[0]);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
                // All pairs are handed over in one call. A nonzero status is reported through the
                // library's error text, as for a failed addVector.
                StatusCode = WGFMU.setVectors(PatternName, Time, Level, Count);
                if (StatusCode != 0)
                {
                    throw new WGFMULibException(StatusCode,"");
                }
            }
            catch (WGFMULibException wgfmuex)
            {
                if (wgfmuex.Message == "")
                {
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new System.Text.StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new System.Text.StringBuilder();
                    ErrMsg.Append(":" + wgfmuex.Message);
                }
                // put the function name at the top of the error message
                ErrMsg.Insert(0, FuncName + ":");

                Close();

                throw new WGFMULibException(wgfmuex.StatusCode,ErrMsg.ToString());
            }
            catch (Exception ex)
            {
                // In this method the general branch also receives a null Time or Level array,
                // reported with the NullReferenceException type name.
                Close();
                ErrMsg = new System.Text.StringBuilder(FuncName + " : " + ex.GetType().FullName + " : " + ex.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR,ErrMsg.ToString());
            }
        }
    }
}
