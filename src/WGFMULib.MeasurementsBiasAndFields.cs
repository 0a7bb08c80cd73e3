using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace WGFMU_SAMPLE_Lib
{
    #region "WGFMULib Class"
    /// <summary>
    /// 
    /// <para>
    /// 【概要】
    /// <br/>「WGFMU_SAMPLE_Lib1_4.cs」はWGFMUを簡単に制御するサンプルライブラリです。
    /// </para>
    /// <para>
    /// 【使用方法】
    /// <br/>WGFMULibクラスをNewして、パブリックプロパティ及びメソッドを使用
    /// <br/>の形式で使用して下さい。
    /// </para>
    /// </summary>
    public partial class WGFMULib
    {
        #region "Measurement Sub Procedures"

        /// <summary>
        /// Creates a voltage pattern for pulse I-V measurement with a task to sample. Creates the pattern with
        /// WGFMU_clearStringBuffer, WGFMU_sequenece*, WGFMU_createPattern, WGFMU_createWaveform*, and
        /// WGFMU_createEvent*; and creates the task with WGFMU_createSamplingEvent through MeasureEvent() function.
        /// It is recommended that you use the pattern shown in “S9.Appendix-WGFMU Waveform Creation Tool” .
        /// お勧めしているパターンは“S9.Appendix-WGFMU Waveform Creation Tool”に図解
        /// The defined pattern consists of InitV, BaseV, and SourceV (SourceType = 0, Voltage), or of
        /// InitI, BaseI, and SourceI (SourceType = 1, Current).
        /// 定義しているパターンは、“SourceType = 0, Voltage”として、”InitV, BaseV, SourceV”, 
        /// “ SourceType = 1, Current”として、“InitI, BaseI, SourceI”から構成されています。
        /// For details on the triangular wave, see measurement manual.
        /// 三角波の詳細は、測定器説明書をご確認ください。
        /// </summary>
        /// <param name="SourceType">Sets type for source output (SourceType = 0, Voltage or SourceType = 1, Current )
        /// ソース出力の波形の種類を設定(0は電圧出力、1は電流出力)</param>
        /// <param name="EnableMeasurement">Enables or disables measurement (Enable = 0, Disable = 1)
        /// 測定(イネーブル0、 ディゼーブル1)</param>
        /// <param name="MeasMode">Units for the measurement
        /// (4000: 10 uA & 6 V, 4001: 200μA & 6 V,4002: 20 mA & 6 V,4003: 100 mA & 6 V)
        /// 測定レンジ(4000: 10 uA & 6 V, 4001: 200μA & 6 V,4002: 20 mA & 6 V,4003: 100 mA & 6 V )</param>
        /// <param name="PatternName">Sets a pattern name.定義するパターン名の設定</param>
        /// <param name="MeasEventName">Sets a name for the measurement event (trigger).測定イベント(トリガー)に
        /// 登録する名前を指定.</param>
        /// <param name="InitV">Details regarding values on the voltage pattern or current pattern will be described
        /// below. For a description of how to set up this value, please read Appendix「S9」.
        /// 電圧／電流パターンの値詳細は後述に示します。
        /// パターン設定の詳細は「S9」をお読みください</param>
        /// <param name="InitHold">Enter the Initial voltage (or current) measurement duration (hold time) in units of seconds.
        /// 初期状態での電圧(または電流)印加時間(ホールド時間)を秒で入力します。</param>
        /// <param name="InitToBaseTransient">Enter the transient time between Initial and Base voltage (or current) in units of seconds.
        /// 初期状態からベース状態までの変化にかかる時間を秒で入力します。</param>
        /// <param name="BaseV">Enter the Base voltage (or current) value.ベース状態での電圧(または電流)の値を入力します。</param>
        /// <param name="BaseHold">Enter the base voltage (or current) measurement duration (hold time) in units of seconds.
        /// ベース状態での電圧(または電流)印加時間(ホールド時間)を秒で入力します。</param>
        /// <param name="BaseToSourceTransient">Enter the transient time between Base and Source voltage (or current) in units of seconds.
        /// ベース時間からソース状態 までの変化にかかる時間を秒で入力します。</param>
        /// <param name="SourceV">Enter the Source voltage (or current) value.ソース状態での電圧(または電流)の値を入力します。</param>
        /// <param name="TermV">Enter the Terminal voltage (or current) value.終了状態での電圧(または電流)の値を入力します。</param>
        /// <param name="SourcetoTremTransient">Enter the transient time between Source and Terminal voltage (or current) in units of seconds.
        /// ソース状態から終了状態までの変化にかかる時間を秒で入力します。</param>
        /// <param name="TermHold">Enter the Terminal voltage (or current) measurement duration (hold time) in units of seconds.
        /// 終了状態での電圧(または電流)印加時間(ホールド時間)を秒で入力します。</param>
        /// <param name="SamplingMode">Please set it to SamplingMode = 0. Liner
        /// SamplingMode = 0.線形に取得する設定を行います。</param>
        /// <param name="MeasDelay">Enter the measurement delay time in units of seconds.
        /// 測定遅延時間を秒で入力します。</param>
        /// <param name="InitialInterval">Sets the first acquisition interval (time) in units of seconds.
        /// 最初の取得間隔(時間)を秒単位で設定します</param>
        /// <param name="SamplingPoints">Sets the total number of sample points.
        /// サンプリングポイント数の合計を設定します</param>
        /// <param name="AveragingTime">Sets the average times in units of seconds.
        /// 平均サンプル時間を秒単位で設定します</param>
        /// <param name="TerminationDelay">Please set it to TerminationDelay = 0.
        /// 通常は遅延時間０です</param>
        /// <param name="OutputSequenceDelay">Sets the delay time from sequence output start (excluding the pattern output start time) to source output start
        /// シーケンス出力開始(パターン出力開始時間は除く)から、ソース出力開始までの遅延時間を設定します</param>
        /// <param name="EnableSecondary">Sets the second event to Enable
        /// セカンドイベントを有効にします</param>
        /// <param name="SecondMeasRange">SecondMeasRange = 4000: 10 uA & 6 V, 4001: 200μA & 6 V,
        /// 4002: 20 mA & 6 V,
        /// 4003: 100 mA & 6 V</param>
        /// <param name="SecondSamplingMode">SecondSamplingMode = 0. Liner
        /// 0.線形に取得する設定を行います</param>
        /// <param name="SecondMeasOrigin">Sets the time from the beginning of the second event
        /// セカンドイベントの始まりからの時間を設定します</param>
        /// <param name="SecondMeasDelay">SecondMeasDelay = 0 second
        /// 遅延時間は0秒です</param>
        /// <param name="SecondInitialInterval">Sets the first acquisition interval (time) in units of seconds for the second event.
        /// セカンドイベントの最初の取得間隔(時間)を秒単位で設定します</param>
        /// <param name="SecondSamplingPoints">Sets the total number of sample points for the second event.
        /// セカンドイベントのサンプリングポイント数の合計を設定します</param>
        /// <param name="SecondAveragingTime">Sets the average times in units of seconds for the second event
        /// セカンドイベントの平均サンプル時間を秒単位で設定します</param>
        /// <param name="RawData">Sets the raw current data
        /// 生データを設定します</param>
        /// <param name="MeasOrigin">“S2.WGFMU_createSamplingEvent()”  
        /// Please see the O/G for details.
        /// “S2.WGFMU_createSamplingEvent()”のメジャーリング発行方法の解説箇所を参照してください。</param>
        public void CreateSamplingMeasurement(
                Int32 SourceType,
                Int32 EnableMeasurement,
                Int32 MeasMode,
                String PatternName,
                String MeasEventName,
                Double InitV,
                Double InitHold,
                Double InitToBaseTransient,
                Double BaseV,
                Double BaseHold,
                Double BaseToSourceTransient,
                Double SourceV,
                Double TermV,
                Double SourcetoTremTransient,
                Double TermHold,
                Int32 SamplingMode,
                Double MeasDelay,
                Double InitialInterval,
                Int32 SamplingPoints,
                Double AveragingTime,
                Double TerminationDelay,
                Double OutputSequenceDelay,
                Int32 EnableSecondary,
                Int32 SecondMeasRange,
                Int32 SecondSamplingMode,
                Double SecondMeasOrigin,
                Double SecondMeasDelay,
                Double SecondInitialInterval,
                Int32 SecondSamplingPoints,
                Double SecondAveragingTime,
                Int32 RawData,
                ref Double MeasOrigin
                )
        {

            String strFunctionName = "CreateSamplingMeasurement";

            Double BaseHold1;
            Double BaseHold2;
            Double InitFromZeroToEvent;
            Double BaseFromInitToEvent;
            Double SourceFromInitToEventSelf;
            Double SourceFromBaseToEventSelf;
            Double Base = 10;
            Double log_base = 0;


            // Any WGFMULibException raised inside this block, including the SecondMeasOrigin
            // check, is caught below, prefixed with the method name, and rethrown after Close();
            // callers only ever see the wrapped form.
            try
            {
                // SourceType 0 and any other value take different timing paths. In both, the sign
                // of OutputSequenceDelay decides whether the delay lengthens the base hold or the
                // tail after the event.
                if (SourceType == 0)
                {
                    //↑BaseHold-OutputSequenceDelay
                    if ((OutputSequenceDelay >= 0))
                    {
                        BaseHold1 = BaseHold;
                        BaseHold2 = TerminationDelay + OutputSequenceDelay;
                    }
                    else
                    {
                        BaseHold1 = BaseHold - 1 * OutputSequenceDelay;
                        BaseHold2 = TerminationDelay;
                        TermHold = TermHold - 1 * OutputSequenceDelay;
                    }

                    //↓MEAS EVENTからは時間Reset
                    //pulse画面から初回measureまでの時間=Initホールド時間+base移行遷移時間+Baseホールド時間+測定delay時間
                    InitFromZeroToEvent = InitHold + InitToBaseTransient + BaseHold1 + MeasDelay;
                    //pulse画面から2回目measureまでの時間=Initホールド時間+base移行遷移時間+Baseホールド時間+SecondMeasOrigin
                    BaseFromInitToEvent = InitHold + InitToBaseTransient + BaseHold1 + SecondMeasOrigin;
                    //Measure時間取得　SamplingMode={0Liner, 1Log10, 2Log25}
                    if (SamplingMode == 0)
                    {
                        //sample測定時間 = MeasDelay + （間隔時間 * （サンプリングM - 1））+ 平均時間
                        SourceFromInitToEventSelf = MeasDelay + InitialInterval * (SamplingPoints - 1) + AveragingTime;
                    }
                    else
                    {
                        // Mode 1 uses 10 steps per decade (10^0.1) and mode 2 uses 25 (10^0.04).
                        // Any other non-zero mode keeps the log_base left from before, which is 0
                        // at first, so 10^0 - 1 = 0 and the interval term drops out.
                        Base = 10;
                        if (SamplingMode == 1)
                        {
                            log_base = 0.1;
                        }
                        else if (SamplingMode == 2)
                        {
                            log_base = 0.04;
                        }
                        //sample測定時間 = MeasDelay +（最初の取得間隔（秒）× （(log_base乗 *（サンプリングポイント数 - 1）)- 1)）+ 平均時間
                        SourceFromInitToEventSelf = MeasDelay + InitialInterval * (Math.Pow(Base, log_base * (SamplingPoints - 1)) - 1) + AveragingTime;
                    }

                    //SecondMeas
                    if (EnableSecondary == 1)
                    {
                        //最初のmeasure時間 > SecondMeasOrigin
                        if ((SourceFromInitToEventSelf > SecondMeasOrigin))
                        {
                            throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "SecondMeasOrigin must be lager than the total measurement time of the primary measurement.");
                        }
                        if (SecondSamplingMode == 0)
                        {
                            //sample測定時間 = SecondMeasOrigin + SecondMeasDelay + 秒単位で設定する最初の取得間隔（時間）*（セカンド測定サンプリングポイント数 - 1）+ 平均時間
                            SourceFromInitToEventSelf = SecondMeasOrigin + SecondMeasDelay + SecondInitialInterval * (SecondSamplingPoints - 1) + SecondAveragingTime;
                        }
                        else
                        {
                            Base = 10;
                            if (SecondSamplingMode == 1)
                            {
                                log_base = 0.1;
                            }
                            else if (SecondSamplingMode == 2)
                            {
                                log_base = 0.04;
                            }
                            SourceFromInitToEventSelf = SecondMeasOrigin + SecondMeasDelay + SecondInitialInterval * (Math.Pow(Base, log_base * (SecondSamplingPoints - 1)) - 1) + SecondAveragingTime;
                        }
                    }

                    //波形確認→終了待機+BaseToSourceTransient（実測無し）
                    SourceFromBaseToEventSelf = SourceFromInitToEventSelf + BaseHold2 - BaseToSourceTransient;
                }
                else
                {
                    //Pulse-mainは設定値そのまま
                    if ((OutputSequenceDelay >= 0))
                    {
                        BaseHold1 = BaseHold + OutputSequenceDelay;
                        BaseHold2 = TerminationDelay;
                        InitFromZeroToEvent = InitHold + InitToBaseTransient + BaseHold + MeasDelay;
                        BaseFromInitToEvent = InitHold + InitToBaseTransient + BaseHold + SecondMeasOrigin;
                        TermHold = TermHold + OutputSequenceDelay;
                    }
                    else
                    {
                        BaseHold1 = BaseHold;
                        BaseHold2 = TerminationDelay - 1 * OutputSequenceDelay;
                        InitFromZeroToEvent = InitHold + InitToBaseTransient + BaseHold - 1 * OutputSequenceDelay + MeasDelay;
                        BaseFromInitToEvent = InitHold + InitToBaseTransient + BaseHold - 1 * OutputSequenceDelay + SecondMeasOrigin;
                    }

                    if (SamplingMode == 0)
                    {
                        SourceFromInitToEventSelf = MeasDelay + InitialInterval * (SamplingPoints - 1) + AveragingTime;
                    }
                    else
                    {
                        Base = 10;
                        if (SamplingMode == 1)
                        {
                            log_base = 0.1;
                        }
                        else if (SamplingMode == 2)
                        {
                            log_base = 0.04;
                        }
                        SourceFromInitToEventSelf = MeasDelay + InitialInterval * (Math.Pow(Base, log_base * (SamplingPoints - 1)) - 1) + AveragingTime;
                    }

                    if (EnableSecondary == 1)
                    {
                        if ((SourceFromInitToEventSelf > SecondMeasOrigin))
                        {
                            throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "SecondMeasOrigin must be lager than the total measurement time of the primary measurement.");
                        }

                        if (SecondSamplingMode == 0)
                        {
                            SourceFromInitToEventSelf = SecondMeasOrigin + SecondMeasDelay + SecondInitialInterval * (SecondSamplingPoints - 1) + SecondAveragingTime;
                        }
                        else
                        {
                            Base = 10;
                            if (SecondSamplingMode == 1)
                            {
                                log_base = 0.1;
                            }
                            else if (SecondSamplingMode == 2)
                            {
                                log_base = 0.04;
                            }
                            // This value is always overwritten on the next line.
                            SourceFromInitToEventSelf = MeasDelay + AveragingTime;
                            SourceFromInitToEventSelf = SecondMeasOrigin + SecondMeasDelay + SecondInitialInterval * (Math.Pow(Base, log_base * (SecondSamplingPoints - 1)) - 1) + SecondAveragingTime;
                        }
                    }

                    // Subtracting a negative OutputSequenceDelay here gives back the time that was
                    // added to the event times in the else branch above.
                    SourceFromBaseToEventSelf = SourceFromInitToEventSelf + -1 * OutputSequenceDelay + BaseHold2 - BaseToSourceTransient;
                }
                //BASE波形生成
                CreateStepWaveform(PatternName, InitV, InitHold, InitToBaseTransient,
                                    BaseV, BaseHold1, BaseToSourceTransient, SourceV,
                                    SourceFromBaseToEventSelf, SourcetoTremTransient, TermV, TermHold);

                // EnableMeasurement must equal 1 for events to be created, whatever the parameter
                // text says.
                if (EnableMeasurement == 1)
                {
                    //SetSamplingMeasEvent遅延時間
                    SetSamplingMeasEvent(PatternName, MeasEventName, SamplingMode, InitialInterval, SamplingPoints, AveragingTime, InitFromZeroToEvent, RawData);
                    // MeasOrigin is returned as the moment the first event's delay starts, which
                    // is the event time minus MeasDelay.
                    MeasOrigin = InitFromZeroToEvent - MeasDelay;
                    //2回目
                    if (EnableSecondary == 1)
                    {
                        InitFromZeroToEvent = BaseFromInitToEvent + SecondMeasDelay;
                        // The second event's name gets the prefix "Scnd" so it does not collide
                        // with the first event on the same pattern.
                        MeasEventName = "Scnd" + MeasEventName;
                        SetSamplingMeasEvent(PatternName, MeasEventName, SecondSamplingMode, SecondInitialInterval, SecondSamplingPoints, SecondAveragingTime, InitFromZeroToEvent, RawData);
                        //Mesレンジ設定						
                        if (MeasMode == 4001)
                        {
                            SetMeasRangeEvent(PatternName, "SndRange", BaseFromInitToEvent, SecondMeasRange);
                        }
                    }
                }

            }
            catch (WGFMULibException exception)
            {
                // An empty message marks a failure reported by the WGFMU library itself, so the
                // text is fetched from the library; a non-empty message came from this class and
                // is used as it stands.
                if ((exception.Message == ""))
                {
                    //WGFMUライブラリからのエラーメッセージ取得
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    // The buffer gets one character more than the size the library reports, so the
                    // full message fits.
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + exception.Message);
                }
                // The method name goes in front so the caller can tell which step failed, for
                // example "CreateSamplingMeasurement::<text>".
                ErrMsg.Insert(0, strFunctionName + ":");
                // Close() runs before the rethrow, so after any failure here the session has to be
                // set up again before further use.
                Close();
                throw new WGFMULibException(exception.StatusCode, ErrMsg.ToString());

            }
            catch (Exception exception)
            {
                Close();
                ErrMsg = new StringBuilder(strFunctionName + " : " +
                exception.GetType().FullName + " : " +
                exception.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }
        //endcreate


        /// <summary>
        /// Requests a measurement on the fly, IonwavelOtfMeasureEvent. (Otf measurement)
        /// 瞬時の測定を要求,IonwaveOtfMeasureEvent. （Otf 測定）
        /// Done by the sequence of 
        /// はシーケンスを通じて行われます
        /// WGFMU_clearStringBuffer, WGFMU_sequenece*, WGFMU_createPattern, WGFMU_createWaveform*,
        /// WGFMU_createEvent*, and WGFMU_createSamplingEvent.）
        /// Triggers the measurement at the transition points PentTrans01, PentTrans12, and PentTrans20, of the three
        /// step-voltage pattern by the Otf measurement. Makes it possible to measure the shape of triangular wave
        /// and stress-induced leakage currents by three drains. By using this pattern, it is possible to complete the
        /// three drain from input to output in twice as much as the case of conventional normal focus
        /// モードの測定の２倍の時間で３つのドレインの入力から出力までを完了するように、
        /// パスの３つのステップの電圧パターンの変情報部にPentTrans01、PentTrans12、 及びPentTrans20で 
        /// 測定をトリガーします。
        /// また、三角波の形状のテストも可能になります。
        /// 
        /// Creates patterns with a measurement event using 
        /// WGFMU_clearStringBuffer, WGFMU_sequenece*, WGFMU_createPattern, WGFMU_createWaveform*, and
        /// WGFMU_createEvent*; and creates the task with WGFMU_createSamplingEvent.
        /// Please see “S2.WGFMU_createSamplingEvent()”for details on the measurement events.
        /// 
        /// Valid when SourceType = 0(StressV); and by using WGFMU_createMergedPattern, merges Step0 and Step1
        /// to make StepEvent0, merges Step0 and Step2 to make StepEvent1, and merges the step event0 and step event1
        /// to make StepEvent2. The vertical axis for the abovementioned triangular wave is SMU1 and the horizontal
        /// axis is "turn on time" + "sampling average time".
        /// 
        /// SourceType = 0 (StressV) の場合有効になります, WGFMU_createMergedPattern を通じて 
        /// StepEvent0を作成するためにStep0とStep1を結合し、 StepEvent1をStepを作成するためにStep0を結合し
        /// ます、そしてStep2は、StepEvent2を作成するためにstepイベント0足すis stepイベント1と結合します
        /// 上述の三角波の垂直軸線はSMU1で、水平軸は"turn on time"　プラス "sampling average time"である。
        /// </summary>
        /// <param name="MeasEnable">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → revised on Nov./2019, version 3.19.1117.1シートの⑤MeasEnables must be set to Enable = 1, Disable = 0.
        /// “S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの5：測定デバイスMeasEnables＝測定を有効（１）／無効（０）</param>
        /// <param name="PatternName">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの⑧  PtrnName Describes the name of the defined pattern.
        /// S9.Appendix - WGFMU Waveform Creation Tool.”→version 3.19.1117.1シートの8.パターン名定義したパターン名の記述</param>
        /// <param name="MeasEventName">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの③MeasEventName  The measurement event getting wavedata from. Please see
        /// “リビジョンの概略”3.19.1117.1シートのMeasEventName 測定イベント４波形データを取得、
        /// “S2.WGFMU_createSamplingEvent()” for details.
        /// “S2.WGFMU_createSamplingEvent()”説明書の方法をしてください</param>
        /// <param name="SourceType">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの④SourceTypeUsed when setting up both initial and terminating voltages at 0 V
        /// “S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの④SourceType ３、リセットを0 Vに設定する時に用いられます。</param>
        /// <param name="OutputSequenceDelay">"0. 0.
        /// OutputSequenceDelay  Obsolete</param>
        /// <param name="InitV">Sets the initial voltage.
        /// 初期電圧を設定</param>
        /// <param name="InitHold">Enter the Initial voltage measurement duration (hold time) in units of seconds.
        /// Initial電圧測定時間（ホールド時間）を秒単位で入力して下さい</param>
        /// <param name="InitToMeasTransient">Enter the transient time between Initial voltage and measuring in units of seconds
        /// Initial電圧から測定までの過渡時間を秒単位で入力して下さい</param>
        /// <param name="StressV">Enter the Stress voltage.
        /// Stress電圧を入力します</param>
        /// <param name="DeltaV">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        ///　→ version 3.19.1117.1シートの11.DeltaVVoltage value added after measurement. Please see Appendix for
        /// details on how to set the values.
        /// “S9.Appendix - WGFMU  Waveform Creation Tool.”
        ///　→ version 3.19.1117.1シートの11.DeltaV  測定データ取得後に、追加した電圧値のこと。
        /// Appendixで値のセットの方法を示します。</param>
        /// <param name="OtfMeasEdge">"Sets the slope of trigger signal.
        /// "トリガー信号の変化勾配を設定します</param>
        /// <param name="MeasDelay">Sets the Measurement delay time.
        /// 測定遅延時間を設定します。</param>
        /// <param name="AveragingTime">Sets the Average time.
        /// 平均時間を設定します</param>
        /// <param name="StepDelay">Sets the Step delta time.
        /// Step delta timeを設定します。</param>
        /// <param name="TermV">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの⑦TermVVoltage on completion of measurement. Please see Appendix
        /// for details on how to set the values.
        /// “S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの⑦TermV  測定完了後の電圧値。
        /// 値をセットする方法の詳細については付録を参照して下さい。</param>
        /// <param name="MeasToTermTransient">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの⑥MeasToTermTransientTransition time to terminating voltage after
        /// measurement
        /// S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの6.補遺へ終端電圧の遷移時間を測定 </param>
        /// <param name="TermHold">"“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの8.TermHolDuration of measurement with terminating voltage. Please see
        /// Appendix for details on how to set the values.
        /// “S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの8.終端電圧で測定時間。
        /// 値をセットする方法の詳細については付録を参照して下さい。</param>
        /// <param name="MeasOrigin">“S9.Appendix - WGFMU  Waveform Creation Tool.”
        /// → version 3.19.1117.1シートの9.WGFMU create event.WGFMU　create event 測定終了までのStep1→Step2間の時間（秒）：Step1+Step2のパターン定義
        /// 測定発行 方法Utilize Appendix.
        /// Appendixの使用を利用</param>
        public void CreateOTFMeasurement(
                Int32 MeasEnable,
                String PatternName,
                String MeasEventName,
                Int32 SourceType,
                Double OutputSequenceDelay,
                Double InitV,
                Double InitHold,
                Double InitToMeasTransient,
                Double StressV,
                Double DeltaV,
                Double OtfMeasEdge,
                Double MeasDelay,
                Double AveragingTime,
                Double StepDelay,
                Double TermV,
                Double MeasToTermTransient,
                Double TermHold,
                ref Double MeasOrigin)
        {
            //関数名
            Int32 ret = 0;
            String strFunctionName = "CreateOTFMeasurement";
            String wStep0;
            String wStep1;
            String wStep2;
            String wStepMerge1;
            String wStepEvent0;
            String wStepEvent1;
            String wStepEvent2;
            Double pInitV;
            Double pInitHold;
            Double pInitToMeasTransient;
            Double pStressV;
            Double pBase;
            Double pOtfMeasEdge;
            Double pSourceV;
            Double pSourceToBaseTransient;
            Double pBaseHold;
            Double pMeasureDelay;
            Double pDelay;
            Double pTermV;
            Double pMeasOrigin;
            // The RawData argument of every SetSamplingMeasEvent call in this method.
            Int32 RawData = 12000;

            try
            {
                //source type=0の場合
                if (SourceType == 0)
                {
                    //Conige
                    //pattern0でイニシャル状態とstassｖの時間を確保
                    wStep0 = PatternName + "Step0";
                    pInitV = InitV;
                    pInitHold = InitHold;
                    pInitToMeasTransient = InitToMeasTransient;
                    pStressV = StressV;
                    //指定してる高低値の開始から終了までの幅の時間時間が伴う
                    if ((OutputSequenceDelay >= 0))
                    {
                        pBase = 0;
                        // The dwell covers MeasDelay, averaging and StepDelay, minus the edge time
                        // already spent. Example: 1e-6 + 1e-6 + 2e-6 - 5e-7 = 3.5e-6 s.
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge + OutputSequenceDelay;
                    }
                    else
                    {
                        pBase = -1 * OutputSequenceDelay;
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                    }
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV;
                    pTermV = StressV;
                    pSourceToBaseTransient = 0;
                    pBaseHold = 0;
                    // Step0's event time counts from Step0's own start, so the init hold and the
                    // transition are included.
                    pMeasureDelay = pBase + MeasDelay + InitHold + InitToMeasTransient;
                    pMeasOrigin = StepDelay;
                    CreateStepWaveform(wStep0, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);

                    if (MeasEnable == 1)
                    {
                        wStepEvent0 = MeasEventName + "0";
                        SetSamplingMeasEvent(wStep0, wStepEvent0, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }

                    //Pattern1
                    wStep1 = PatternName + "Step1";
                    pInitV = StressV;
                    pInitHold = 0;
                    pInitToMeasTransient = 0;
                    pStressV = StressV;
                    pBase = 0;
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV + DeltaV;
                    pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                    pTermV = StressV;
                    // Step1 ends with a transition of OtfMeasEdge back to StressV, so Step2 starts
                    // at the stress level.
                    pSourceToBaseTransient = OtfMeasEdge;
                    pBaseHold = 0;

                    //when sequenceDelay < 0, delay should be modified in Step1.Step2
                    pMeasureDelay = MeasDelay;
                    pMeasOrigin = StepDelay;
                    CreateStepWaveform(wStep1, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);
                    if (MeasEnable == 1)
                    {
                        wStepEvent1 = MeasEventName + "1";
                        SetSamplingMeasEvent(wStep1, wStepEvent1, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }

                    //Pattern2
                    wStep2 = PatternName + "Step2";
                    pInitV = StressV;
                    pInitHold = 0;
                    pInitToMeasTransient = 0;
                    pStressV = StressV;
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV - DeltaV;
                    //val=1（＋OSD）or 2（-OSD）
                    if (OutputSequenceDelay >= 0)
                    {
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge + OutputSequenceDelay;
                        pBaseHold = TermHold;
                    }
                    else
                    {
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                        pBaseHold = -1 * OutputSequenceDelay + TermHold;
                    }
                    pTermV = TermV;
                    pSourceToBaseTransient = MeasToTermTransient;

                    // pBase was set to 0 in the Step1 setup and has not changed, so this equals
                    // MeasDelay.
                    pMeasureDelay = pBase + MeasDelay;
                    pMeasOrigin = StepDelay;

                    CreateStepWaveform(wStep2, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);
                    if (MeasEnable == 1)
                    {
                        wStepEvent2 = MeasEventName + "2";
                        SetSamplingMeasEvent(wStep2, wStepEvent2, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }



                    // Merging is done in two steps: Step0 and Step1 first, then that result with
                    // Step2. The final pattern takes PatternName itself, so no pattern of that
                    // name may already exist.
                    wStepMerge1 = PatternName + "Step1+Step2";
                    // A negative return from the library is raised with an empty message, so the
                    // handler fetches the text from the library.
                    ret = WGFMU.createMergedPattern(wStepMerge1, wStep0, wStep1, WGFMU.WGFMU_AXIS_TIME);
                    if ((ret < 0))
                    {
                        //エラーメッセージが存在しない時の表示処理
                        throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "");
                    }
                    ret = WGFMU.createMergedPattern(PatternName, wStepMerge1, wStep2, WGFMU.WGFMU_AXIS_TIME);
                    if ((ret < 0))
                    {
                        //エラーメッセージが存在しない時の表示処理
                        throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "");
                    }
                    MeasOrigin = pMeasOrigin;
                }
                else if (SourceType == 1)
                {
                    //↓　stepConige
                    //pattern0でイニシャル状態とstress voltage の時間を確保
                    wStep0 = PatternName + "Step0";
                    pInitV = InitV;
                    pInitHold = InitHold;
                    pInitToMeasTransient = InitToMeasTransient;
                    pStressV = StressV;
                    if (OutputSequenceDelay >= 0)
                    {
                        pBase = 0;
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge + OutputSequenceDelay;
                    }
                    else
                    {
                        pBase = -1 * OutputSequenceDelay;
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                    }
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV + DeltaV;
                    pTermV = StressV + DeltaV;
                    pSourceToBaseTransient = 0;
                    pBaseHold = 0;
                    pMeasureDelay = pBase + MeasDelay + InitHold + InitToMeasTransient;
                    pMeasOrigin = StepDelay;

                    CreateStepWaveform(wStep0, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);
                    if (MeasEnable == 1)
                    {
                        wStepEvent0 = MeasEventName + "0";
                        SetSamplingMeasEvent(wStep0, wStepEvent0, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }

                    //Pattern1
                    wStep1 = PatternName + "Step1";
                    pInitV = StressV + DeltaV;
                    pInitHold = 0;
                    pInitToMeasTransient = 0;
                    pStressV = StressV + DeltaV;
                    pBase = 0;
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV + DeltaV;
                    pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                    pTermV = StressV + DeltaV;
                    pSourceToBaseTransient = OtfMeasEdge;
                    pBaseHold = 0;

                    //when sequenceDelay < 0, delay should be modified in Step1.Step2
                    pMeasureDelay = MeasDelay;
                    pMeasOrigin = StepDelay;
                    CreateStepWaveform(wStep1, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);

                    if (MeasEnable == 1)
                    {
                        wStepEvent1 = MeasEventName + "1";
                        SetSamplingMeasEvent(wStep1, wStepEvent1, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }

                    //Pattern2
                    wStep2 = PatternName + "Step2";
                    pInitV = StressV + DeltaV;
                    pInitHold = 0;
                    pInitToMeasTransient = 0;
                    pStressV = StressV + DeltaV;
                    pOtfMeasEdge = OtfMeasEdge;
                    pSourceV = StressV + DeltaV;
                    //順序時間設定する時は delayを修正s val=1（＋OSD）or 2（-OSD）
                    if (OutputSequenceDelay >= 0)
                    {
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge + OutputSequenceDelay;
                        pBaseHold = TermHold;
                    }
                    else
                    {
                        pDelay = MeasDelay + AveragingTime + StepDelay - OtfMeasEdge;
                        pBaseHold = -1 * OutputSequenceDelay + TermHold;
                    }

                    pTermV = TermV;
                    pSourceToBaseTransient = MeasToTermTransient;
                    pMeasureDelay = pBase + MeasDelay;
                    pMeasOrigin = StepDelay;
                    CreateStepWaveform(wStep2, pInitV, pInitHold, pInitToMeasTransient, pStressV, pBase, pOtfMeasEdge, pSourceV, pDelay, pSourceToBaseTransient, pTermV, pBaseHold);

                    if (MeasEnable == 1)
                    {
                        wStepEvent2 = MeasEventName + "2";
                        SetSamplingMeasEvent(wStep2, wStepEvent2, 0, AveragingTime, 1, AveragingTime, pMeasureDelay, RawData);
                    }

                    // The intermediate name here is "Step0+Step1", while the SourceType 0 branch
                    // uses "Step1+Step2".
                    wStepMerge1 = PatternName + "Step0+Step1";
                    ret = WGFMU.createMergedPattern(wStepMerge1, wStep0, wStep1, WGFMU.WGFMU_AXIS_TIME);
                    if ((ret < 0))
                    {
                        //エラーメッセージが存在しない時の表示処理
                        throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "");
                    }
                    ret = WGFMU.createMergedPattern(PatternName, wStepMerge1, wStep2, WGFMU.WGFMU_AXIS_TIME);
                    if ((ret < 0))
                    {
                        //エラーメッセージが存在しない時の表示処理
                        throw new WGFMULibException(WGFMU_SAMPLE_LIB_ERROR, "");
                    }
                    MeasOrigin = pMeasOrigin;
                }
            }
            catch (WGFMULibException exception)
            {
                if ((exception.Message == ""))
                {
                    //WGFMUライブラリからのエラーメッセージ取得
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + exception.Message);
                }
                ErrMsg.Insert(0, strFunctionName + ":");
                Close();
                throw new WGFMULibException(exception.StatusCode, ErrMsg.ToString());
            }
            catch (Exception exception)
            {
                Close();
                ErrMsg = new StringBuilder(strFunctionName + " : " +
                exception.GetType().FullName + " : " +
                exception.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }

        }
        //end

        private void SMUErrorCheck()
        {
            Int32 ret = 0;
            Int32 nErrCd;
            String strErrMsg;
            String strResponse = "";
            String[] strArray;
            String strFunctionName = "SMUErrorCheck()";

            try
            {
                //SMUのエラーチェック
                ret = gpib.sendCmd("ERRX?");
                if ((ret < 0))
                {
                    // A negative VISA return is passed on as the status code.
                    throw new WGFMULibException(ret, "VISA ERROR");
                }

                ret = gpib.queryStr(out strResponse);
                if ((ret < 0))
                {
                    throw new WGFMULibException(ret, "VISA ERROR");
                }

                // A reply without a comma causes an index error. That error is caught as a general
                // exception and reported with GENERAL_EXCEPTION_ERROR.
                strArray = strResponse.Split(',');

                nErrCd = int.Parse(strArray[0]);
                strErrMsg = strArray[1];

                if ((nErrCd != 0))
                {
                    throw new WGFMULibException(nErrCd, strErrMsg);
                }
            }
            catch (WGFMULibException exception)
            {
                if ((exception.Message == ""))
                {
                    //WGFMUライブラリからのエラーメッセージ取得
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + exception.Message);
                }
                ErrMsg.Insert(0, strFunctionName + ":");
                // This handler does not call Close(), so the caller's own handler decides about
                // cleanup.
                throw new WGFMULibException(exception.StatusCode, ErrMsg.ToString());
            }
            catch (Exception exception)
            {
                ErrMsg = new StringBuilder(strFunctionName + " : " +
                exception.GetType().FullName + " : " +
                exception.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }

        }

        /// <summary>
        /// 各Ch共通部分の設定駆動する前に行います。
        /// 
        /// </summary>
        /// <param name="BiasSourceType">0 = Not Enable
        /// 1 = ON WGFMU
        /// 2 = ON SMU</param>
        /// <param name="BiasSourceCh">WGFMUのTarget Source Terminal</param>
        /// <param name="BiasSourceBiasV">Bias voltage value of the SMU</param>
        /// <param name="BiasSourceCompliance">the SMU用のコンプライアンス</param>
        public void ForceBias(
            Int32 BiasSourceType,
            Int32 BiasSourceCh,
            Double BiasSourceBiasV,
            Double BiasSourceCompliance
            )
        {
            // The resource string is built as "<VisaId>::<GpibAddress>::INSTR".
            String strAddress = VisaId + "::" + GpibAddress.ToString() + "::INSTR";
            String strCommand;
            String strFunctionName = "ForceBias()";

            try
            {
                // Type 1 drives the bias from a WGFMU channel in DC mode. Type 2 drives it from an
                // SMU over GPIB. Type 0 and other values change nothing.
                if ((BiasSourceType == 1))
                {
                    //WGFMU
                    //connect the WGFMU channel
                    WGFMU.connect(BiasSourceCh);
                    //set the WGFMU operation mode to DC.
                    WGFMU.setOperationMode(BiasSourceCh, WGFMU.WGFMU_OPERATION_MODE_DC);
                    //set to V loop
                    WGFMU.dcforceVoltage(BiasSourceCh, BiasSourceBiasV);
                }
                else if ((BiasSourceType == 2))
                {
                    // The GPIB session is only opened for the SMU path, but it is closed on every
                    // path below.
                    gpib.Open(strAddress);

                    //enable the SMU channel
                    strCommand = "CN " + BiasSourceCh.ToString();
                    gpib.sendCmd(strCommand);
                    SMUErrorCheck();

                    //set to V loop
                    strCommand = "DV " + BiasSourceCh.ToString() + ",0," + BiasSourceBiasV.ToString() + "," + BiasSourceCompliance.ToString();
                    gpib.sendCmd(strCommand);
                    SMUErrorCheck();
                }

                gpib.Close();

            }
            catch (WGFMULibException exception)
            {
                if ((exception.Message == ""))
                {
                    //WGFMUライブラリからのエラーメッセージ取得
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + exception.Message);
                }
                ErrMsg.Insert(0, strFunctionName + ":");
                gpib.Close();
                throw new WGFMULibException(exception.StatusCode, ErrMsg.ToString());
            }
            catch (Exception exception)
            {
                gpib.Close();
                ErrMsg = new StringBuilder(strFunctionName + " : " +
                exception.GetType().FullName + " : " +
                exception.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        /// <summary>
        /// 各Ch共通部分の設定停止した後に行います。
        /// 
        /// </summary>
        /// <param name="BiasSourceType">0 = Not Enable
        /// 1 = ON WGFMU
        /// 2 = ON SMU</param>
        /// <param name="BiasSourceCh">WGFMUのTarget Source Terminal</param>
        public void StopBias(
            Int32 BiasSourceType,
            Int32 BiasSourceCh
            )
        {
            // The address has the same format as in ForceBias.
            String strAddress = VisaId + "::" + GpibAddress.ToString() + "::INSTR";
            String strCommand;
            String strFunctionName = "StopBias()";

            try
            {
                if ((BiasSourceType == 1))
                {
                    //WGFMU
                    //disconnect the WGFMU channel
                    WGFMU.disconnect(BiasSourceCh);
                    //set the WGFMU operation mode to SMU.
                    WGFMU.setOperationMode(BiasSourceCh, WGFMU.WGFMU_OPERATION_MODE_SMU);
                }
                else if ((BiasSourceType == 2))
                {
                    //SMU
                    gpib.Open(strAddress);
                    //close the SMU channel
                    strCommand = "CL " + BiasSourceCh.ToString();
                    gpib.sendCmd(strCommand);
                    SMUErrorCheck();

                    gpib.Close();
                }

            }
            catch (WGFMULibException exception)
            {
                if ((exception.Message == ""))
                {
                    //WGFMUライブラリからのエラーメッセージ取得
                    WGFMU.getErrorSize(ref ErrMsgSize);
                    ErrMsg = new StringBuilder(ErrMsgSize + 1);
                    WGFMU.getError(ErrMsg, ref ErrMsgSize);
                }
                else
                {
                    ErrMsg = new StringBuilder();
                    ErrMsg.Append(":" + exception.Message);
                }
                ErrMsg.Insert(0, strFunctionName + ":");
                gpib.Close();
                throw new WGFMULibException(exception.StatusCode, ErrMsg.ToString());
            }
            catch (Exception exception)
            {
                gpib.Close();
                ErrMsg = new StringBuilder(strFunctionName + " : " +
                exception.GetType().FullName + " : " +
                exception.Message);
                throw new WGFMULibException(GENERAL_EXCEPTION_ERROR, ErrMsg.ToString());
            }
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// VISA interface name of the instrument, for example "GPIB0". Set before Init.
        /// </summary>
        public string VisaInterfaceId
        {
            get { return VisaId; }
            set { VisaId = value; }
        }

        /// <summary>
        /// GPIB address of the instrument, for example 17. Set before Init.
        /// </summary>
        public Int32 InstrumentGpibAddress
        {
            get { return GpibAddress; }
            set { GpibAddress = value; }
        }

        /// <summary>
        /// 1 = Init opens the session to the instrument, any other value = offline.
        /// </summary>
        public Int32 OnLineMode
        {
            get { return OnLine; }
            set { OnLine = value; }
        }

        /// <summary>
        /// 1 = Init opens the WGFMU log file, WgfmuLog.txt next to the executable.
        /// </summary>
        public Int32 LogFileEnable
        {
            get { return LogEnable; }
            set { LogEnable = value; }
        }

        /// <summary>
        /// Channel IDs read from the instrument by an online Init.
        /// </summary>
        public int[] ChannelIds
        {
            get { return ChannelIdList; }
        }

        /// <summary>
        /// Module of each slot ("model,revision") read from the instrument by an online Init.
        /// </summary>
        public String[] Modules
        {
            get { return ModuleList; }
        }

        #endregion

        #region "Private Variables"

        //Status codes of this library, apart from the WGFMU library's own codes
        public const Int32 GENERAL_EXCEPTION_ERROR = -9999;
        public const Int32 WGFMU_SAMPLE_LIB_ERROR = -9998;
        //Length of the pattern and event name buffers handed to getMeasureEvents
        private const Int32 PATTERN_NAME_MAX = 256;
        //Status that getStatus reports once the sequence has completed
        private const Int32 WGFMU_STATUS_COMPLETED = 10000;

        //性能記録用
        private System.Diagnostics.Stopwatch ExecTimer = new System.Diagnostics.Stopwatch();
        private Double RecordedTime = 0;

        //GPIB生成
        GPIB gpib = new GPIB();

        //ファイルとログファイル名
        private string Revision = "";
        /// <summary>
        /// The log file sits next to the running executable.
        /// </summary>
        private string LogFileName = System.Windows.Forms.Application.StartupPath + "\\WgfmuLog.txt";
        private string VisaId = "";
        private Int32 GpibAddress = 0;
        private Int32 LogEnable = 0;
        private Int32 OnLine = 0;

        //エラーメッセージ
        private Int32 ErrMsgSize = 0;
        /// <summary>
        /// ErrMsg is one field shared by all methods. Each handler builds it anew.
        /// </summary>
        StringBuilder ErrMsg = new StringBuilder();
        private String[] ModuleList = new String[10];
        private int[] ChannelIdList = new int[0];

        private String SaveFileInitialDirectory = "";

        #endregion


    }
    #endregion


}
