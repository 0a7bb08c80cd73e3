// Stand-in for the instrument library behind the WGFMU class (the vendor DLL and its C#
// declarations), which can't be had here. It keeps the patterns, events and sequences for real
// and simulates the instrument for what only hardware can do: channels 101, 102, 201 and 202
// (the same instrument that the VISA stand-in answers for), a run on the real clock, and each
// sample read back as the channel's output at its time (in current mode, the current through a
// 1 MOhm resistor). Every function returns 0 on success or a negative code, and keeps a message
// that getError hands back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public static class WGFMU
{
    public const int WGFMU_AXIS_TIME = 9000;
    public const int WGFMU_OPERATION_MODE_DC = 2000;
    public const int WGFMU_OPERATION_MODE_SMU = 2001;

    private const int MEASURE_MODE_VOLTAGE = 4000;
    private const int MEASURE_MODE_CURRENT = 4001;
    private const int STATUS_COMPLETED = 10000;
    private const int STATUS_RUNNING = 10001;
    private const int STATUS_ABORTED = 10002;
    private const int STATUS_IDLE = 10003;
    private const int EVENT_NOT_COMPLETED = 11000;
    private const int EVENT_COMPLETED = 11001;
    private const int PARAMETER_ERROR = -1;
    private const int STATE_ERROR = -2;
    private const int FILE_ERROR = -3;
    private const double LOAD_RESISTANCE = 1e6;

    private class Event
    {
        public string Name;
        public double Time, Interval, Average;
        public int Points, RawData;
    }

    private class RangeEvent
    {
        public string Name;
        public double Time;
        public int Range;
    }

    private class Pattern
    {
        public double InitV;
        public List<double> Times = new List<double>();
        public List<double> Levels = new List<double>();
        public List<Event> Events = new List<Event>();
        public List<RangeEvent> Ranges = new List<RangeEvent>();

        public double Duration
        {
            get { return Times.Count > 0 ? Times[Times.Count - 1] : 0; }
        }
    }

    private class Channel
    {
        public int OperationMode = WGFMU_OPERATION_MODE_SMU, ForceRange, MeasureMode = MEASURE_MODE_VOLTAGE, CurrentRange, VoltageRange;
        public double ForceDelay, MeasureDelay, DcVoltage;
        public bool Connected;
        public List<KeyValuePair<string, double>> Sequence = new List<KeyValuePair<string, double>>();
    }

    // One event occurrence in a channel's sequence, and where its samples sit in the channel's data.
    private class Occurrence
    {
        public string Pattern, Event;
        public int Cycle, Count, Offset;
        public double Loop, Start;
        public Event Source;
    }

    private static readonly int[] ChannelIdList = { 101, 102, 201, 202 };
    private static Dictionary<int, Channel> Channels = ChannelIdList.ToDictionary(Id => Id, Id => new Channel());
    private static Dictionary<string, Pattern> Patterns = new Dictionary<string, Pattern>();
    private static bool SessionOpen = false;
    private static string LastError = "";
    private static string LogFile = null;
    private static Stopwatch Clock = new Stopwatch();
    private static double TotalTime = 0;
    private static bool Executed = false, Aborted = false;

    private static int Fail(int Code, string Message)
    {
        LastError = Message;
        if (LogFile != null)
        {
            File.AppendAllText(LogFile, Message + Environment.NewLine);
        }
        return Code;
    }

    private static int CheckChannel(string Function, int ChannelId, bool SessionNeeded)
    {
        if (!Channels.ContainsKey(ChannelId))
        {
            return Fail(PARAMETER_ERROR, Function + ": channel " + ChannelId + " does not exist");
        }
        if (SessionNeeded && !SessionOpen)
        {
            return Fail(STATE_ERROR, Function + ": no session is open");
        }
        return 0;
    }

    private static int CheckSession(string Function)
    {
        return SessionOpen ? 0 : Fail(STATE_ERROR, Function + ": no session is open");
    }

    private static Pattern FindPattern(string Function, string Name)
    {
        Pattern Found;
        if (!Patterns.TryGetValue(Name, out Found))
        {
            Fail(PARAMETER_ERROR, Function + ": pattern \"" + Name + "\" not found");
        }
        return Found;
    }

    // Copies at most Size items from Offset on, and sets Size to the number copied.
    private static void CopyOut<T>(IList<T> Source, int Offset, ref int Size, T[] Target)
    {
        int Count = Math.Max(0, Math.Min(Math.Min(Size, Source.Count - Offset), Target.Length));
        for (int i = 0; i < Count; i++)
        {
            Target[i] = Source[Offset + i];
        }
        Size = Count;
    }

    // ---- Errors and log ----

    public static int getErrorSize(ref int size)
    {
        size = LastError.Length;
        return 0;
    }

    public static int getError(StringBuilder error, ref int size)
    {
        error.Append(LastError);
        size = LastError.Length;
        return 0;
    }

    public static int openLogFile(string fileName)
    {
        try
        {
            File.WriteAllText(fileName, "");
        }
        catch (Exception e)
        {
            return Fail(FILE_ERROR, "openLogFile: " + e.Message);
        }
        LogFile = fileName;
        return 0;
    }

    public static int closeLogFile()
    {
        LogFile = null;
        return 0;
    }

    // ---- Session ----

    public static int openSession(string address)
    {
        // This stub only tests the form of the address and then marks a session open without
        // contacting anything. The real library opens a connection to the instrument at that
        // address and fails when none answers.
        if (!Regex.IsMatch(address, @"^[A-Za-z]+\d*::\d+::INSTR$"))
        {
            return Fail(PARAMETER_ERROR, "openSession: no instrument answers at \"" + address + "\"");
        }
        SessionOpen = true;
        return 0;
    }

    public static int closeSession()
    {
        SessionOpen = false;
        return 0;
    }

    public static int initialize()
    {
        if (CheckSession("initialize") != 0)
        {
            return STATE_ERROR;
        }
        foreach (int Id in ChannelIdList)
        {
            List<KeyValuePair<string, double>> Sequence = Channels[Id].Sequence;
            Channels[Id] = new Channel();
            Channels[Id].Sequence = Sequence;
        }
        return 0;
    }

    public static int clear()
    {
        Patterns.Clear();
        foreach (Channel Ch in Channels.Values)
        {
            Ch.Sequence.Clear();
        }
        Executed = false;
        return 0;
    }

    public static int getChannelIdSize(ref int size)
    {
        if (CheckSession("getChannelIdSize") != 0)
        {
            return STATE_ERROR;
        }
        size = ChannelIdList.Length;
        return 0;
    }

    public static int getChannelIds(int[] channelIds, ref int size)
    {
        if (CheckSession("getChannelIds") != 0)
        {
            return STATE_ERROR;
        }
        CopyOut(ChannelIdList, 0, ref size, channelIds);
        return 0;
    }

    // ---- Channel settings ----

    // Changes the channel's state once its checks pass; direct calls also need an open session.
    private static int SetChannel(string Function, int ChannelId, Action<Channel> Set, bool SessionNeeded = false)
    {
        int Status = CheckChannel(Function, ChannelId, SessionNeeded);
        if (Status == 0)
        {
            Set(Channels[ChannelId]);
        }
        return Status;
    }

    public static int setOperationMode(int channelId, int mode)
    {
        return SetChannel("setOperationMode", channelId, Ch => Ch.OperationMode = mode);
    }

    public static int setForceVoltageRange(int channelId, int range)
    {
        return SetChannel("setForceVoltageRange", channelId, Ch => Ch.ForceRange = range);
    }

    public static int setMeasureMode(int channelId, int mode)
    {
        if (mode != MEASURE_MODE_VOLTAGE && mode != MEASURE_MODE_CURRENT)
        {
            return Fail(PARAMETER_ERROR, "setMeasureMode: measure mode " + mode + " is not 4000 (voltage) or 4001 (current)");
        }
        return SetChannel("setMeasureMode", channelId, Ch => Ch.MeasureMode = mode);
    }

    public static int setMeasureCurrentRange(int channelId, int range)
    {
        return SetChannel("setMeasureCurrentRange", channelId, Ch => Ch.CurrentRange = range);
    }

    public static int setMeasureVoltageRange(int channelId, int range)
    {
        return SetChannel("setMeasureVoltageRange", channelId, Ch => Ch.VoltageRange = range);
    }

    public static int setForceDelay(int channelId, double delay)
    {
        return SetChannel("setForceDelay", channelId, Ch => Ch.ForceDelay = delay);
    }

    public static int setMeasureDelay(int channelId, double delay)
    {
        return SetChannel("setMeasureDelay", channelId, Ch => Ch.MeasureDelay = delay);
    }

    // ---- Direct calls ----

    public static int connect(int channelId)
    {
        return SetChannel("connect", channelId, Ch => Ch.Connected = true, true);
    }

    public static int disconnect(int channelId)
    {
        return SetChannel("disconnect", channelId, Ch => Ch.Connected = false, true);
    }

    public static int updateChannel(int channelId)
    {
        // The body does nothing in this stub. In the real library, updateChannel applies the
        // channel's settings to the instrument.
        return SetChannel("updateChannel", channelId, Ch => { }, true);
    }

    /// <summary>
    /// Here the voltage is only recorded on the channel, and it is read back as the measured value
    /// where the channel has no waveform. The real call makes the channel output that voltage.
    /// </summary>
    public static int dcforceVoltage(int channelId, double voltage)
    {
        return SetChannel("dcforceVoltage", channelId, Ch => Ch.DcVoltage = voltage, true);
    }

    private static int SelfCheck(string Function, string Word, ref int result, StringBuilder detail, ref int size)
    {
        if (CheckSession(Function) != 0)
        {
            return STATE_ERROR;
        }
        // Every channel is reported as passed and result is set to 0 without any calibration or
        // test being run. The real self-calibration and self-test run on the instrument and can
        // report a failure.
        string Text = string.Join("\n", ChannelIdList.Select(Id => "Channel " + Id + ": " + Word + " passed"));
        detail.Append(Text.Substring(0, Math.Min(Text.Length, Math.Max(size, 0))));
        size = Text.Length;
        result = 0;
        return 0;
    }

    public static int doSelfCalibration(ref int result, StringBuilder detail, ref int size)
    {
        return SelfCheck("doSelfCalibration", "self-calibration", ref result, detail, ref size);
    }

    public static int doSelfTest(ref int result, StringBuilder detail, ref int size)
    {
        return SelfCheck("doSelfTest", "self-test", ref result, detail, ref size);
    }

    // ---- Patterns ----

    public static int createPattern(string patternName, double initialVoltage)
    {
        if (Patterns.ContainsKey(patternName))
        {
            return Fail(PARAMETER_ERROR, "createPattern: pattern \"" + patternName + "\" already exists");
        }
        Patterns[patternName] = new Pattern { InitV = initialVoltage };
        return 0;
    }

    public static int addVector(string patternName, double deltaTime, double voltage)
    {
        Pattern P = FindPattern("addVector", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        if (!(deltaTime >= 9.99e-9 && deltaTime <= 10010))
        {
            return Fail(PARAMETER_ERROR, "addVector: time " + deltaTime + " s is outside 9.99E-09 to 10010 s");
        }
        P.Times.Add(P.Duration + deltaTime);
        P.Levels.Add(voltage);
        return 0;
    }

    public static int setVectors(string patternName, double[] deltaTime, double[] voltage, int size)
    {
        for (int i = 0; i < size; i++)
        {
            int Status = addVector(patternName, deltaTime[i], voltage[i]);
            if (Status != 0)
            {
                return Status;
            }
        }
        return 0;
    }

    public static int createMergedPattern(string patternName, string pattern1, string pattern2, int axis)
    {
        Pattern First = FindPattern("createMergedPattern", pattern1);
        Pattern Second = FindPattern("createMergedPattern", pattern2);
        if (First == null || Second == null)
        {
            return PARAMETER_ERROR;
        }
        if (axis != WGFMU_AXIS_TIME)
        {
            return Fail(PARAMETER_ERROR, "createMergedPattern: axis " + axis + " is not supported");
        }
        if (createPattern(patternName, First.InitV) != 0)
        {
            return PARAMETER_ERROR;
        }
        Pattern Merged = Patterns[patternName];
        double Shift = First.Duration;
        Merged.Times.AddRange(First.Times.Concat(Second.Times.Select(T => T + Shift)));
        Merged.Levels.AddRange(First.Levels.Concat(Second.Levels));
        Merged.Events.AddRange(First.Events.Concat(Second.Events.Select(E => new Event { Name = E.Name, Time = E.Time + Shift, Points = E.Points, Interval = E.Interval, Average = E.Average, RawData = E.RawData })));
        Merged.Ranges.AddRange(First.Ranges.Concat(Second.Ranges.Select(R => new RangeEvent { Name = R.Name, Time = R.Time + Shift, Range = R.Range })));
        return 0;
    }

    public static int setMeasureEvent(string patternName, string eventName, double time, int points, double interval, double average, int rdata)
    {
        Pattern P = FindPattern("setMeasureEvent", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        if (points < 1 || time < 0)
        {
            return Fail(PARAMETER_ERROR, "setMeasureEvent: event \"" + eventName + "\" needs points >= 1 and time >= 0");
        }
        P.Events.Add(new Event { Name = eventName, Time = time, Points = points, Interval = interval, Average = average, RawData = rdata });
        return 0;
    }

    public static int setRangeEvent(string patternName, string eventName, double time, int range)
    {
        Pattern P = FindPattern("setRangeEvent", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        P.Ranges.Add(new RangeEvent { Name = eventName, Time = time, Range = range });
        return 0;
    }

    private static List<double> PatternPointTimes(Pattern P)
    {
        return new[] { 0.0 }.Concat(P.Times).ToList();
    }

    private static List<double> PatternPointLevels(Pattern P)
    {
        return new[] { P.InitV }.Concat(P.Levels).ToList();
    }

    private static List<double> SampleTimes(Event E, double Start)
    {
        return Enumerable.Range(0, E.Points).Select(k => Start + E.Time + k * E.Interval).ToList();
    }

    public static int getPatternForceValueSize(string patternName, ref int size)
    {
        Pattern P = FindPattern("getPatternForceValueSize", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        size = P.Times.Count + 1;
        return 0;
    }

    public static int getPatternForceValues(string patternName, int offset, ref int size, double[] time, double[] voltage)
    {
        Pattern P = FindPattern("getPatternForceValues", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        int Size = size;
        CopyOut(PatternPointTimes(P), offset, ref size, time);
        CopyOut(PatternPointLevels(P), offset, ref Size, voltage);
        return 0;
    }

    private static List<double> PatternMeasureTimes(Pattern P)
    {
        return P.Events.SelectMany(E => SampleTimes(E, 0)).OrderBy(T => T).ToList();
    }

    public static int getPatternMeasureTimeSize(string patternName, ref int size)
    {
        Pattern P = FindPattern("getPatternMeasureTimeSize", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        size = PatternMeasureTimes(P).Count;
        return 0;
    }

    public static int getPatternMeasureTimes(string patternName, int offset, ref int size, double[] time)
    {
        Pattern P = FindPattern("getPatternMeasureTimes", patternName);
        if (P == null)
        {
            return PARAMETER_ERROR;
        }
        CopyOut(PatternMeasureTimes(P), offset, ref size, time);
        return 0;
    }

    // ---- Sequences ----

    public static int addSequence(int channelId, string patternName, double count)
    {
        if (CheckChannel("addSequence", channelId, false) != 0 || FindPattern("addSequence", patternName) == null)
        {
            return PARAMETER_ERROR;
        }
        if (count < 1)
        {
            return Fail(PARAMETER_ERROR, "addSequence: count " + count + " is smaller than 1");
        }
        Channels[channelId].Sequence.Add(new KeyValuePair<string, double>(patternName, count));
        return 0;
    }

    // The channel's whole waveform as points (time, voltage).
    private static void Waveform(Channel Ch, List<double> Times, List<double> Levels)
    {
        double Start = 0;
        foreach (KeyValuePair<string, double> Entry in Ch.Sequence)
        {
            Pattern P = Patterns[Entry.Key];
            for (int Loop = 0; Loop < Entry.Value; Loop++)
            {
                List<double> PointTimes = PatternPointTimes(P), PointLevels = PatternPointLevels(P);
                for (int i = 0; i < PointTimes.Count; i++)
                {
                    bool Repeats = i == 0 && Times.Count > 0 && Times[Times.Count - 1] == Start && Levels[Levels.Count - 1] == PointLevels[0];
                    if (!Repeats)
                    {
                        Times.Add(Start + PointTimes[i]);
                        Levels.Add(PointLevels[i]);
                    }
                }
                Start += P.Duration;
            }
        }
    }

    // Every event occurrence of the channel's sequence in time order, with its samples' offset.
    private static List<Occurrence> Occurrences(Channel Ch)
    {
        List<Occurrence> List = new List<Occurrence>();
        double Start = 0;
        for (int Cycle = 0; Cycle < Ch.Sequence.Count; Cycle++)
        {
            Pattern P = Patterns[Ch.Sequence[Cycle].Key];
            List<Event> Events = P.Events.OrderBy(E => E.Time).ToList();
            for (int Loop = 0; Loop < Ch.Sequence[Cycle].Value; Loop++)
            {
                for (int Count = 0; Count < Events.Count; Count++)
                {
                    List.Add(new Occurrence { Pattern = Ch.Sequence[Cycle].Key, Event = Events[Count].Name, Cycle = Cycle, Loop = Loop, Count = Count, Start = Start, Source = Events[Count] });
                }
                Start += P.Duration;
            }
        }
        List = List.OrderBy(O => O.Start + O.Source.Time).ToList();
        int Offset = 0;
        foreach (Occurrence O in List)
        {
            O.Offset = Offset;
            Offset += O.Source.Points;
        }
        return List;
    }

    private static List<double> MeasureTimes(List<Occurrence> List)
    {
        return List.SelectMany(O => SampleTimes(O.Source, O.Start)).ToList();
    }

    public static int getForceValueSize(int channelId, ref double size)
    {
        if (CheckChannel("getForceValueSize", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        List<double> Times = new List<double>(), Levels = new List<double>();
        Waveform(Channels[channelId], Times, Levels);
        size = Times.Count;
        return 0;
    }

    public static int getForceValues(int channelId, double offset, ref int size, double[] time, double[] voltage)
    {
        if (CheckChannel("getForceValues", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        List<double> Times = new List<double>(), Levels = new List<double>();
        Waveform(Channels[channelId], Times, Levels);
        int Size = size;
        CopyOut(Times, (int)offset, ref size, time);
        CopyOut(Levels, (int)offset, ref Size, voltage);
        return 0;
    }

    public static int getMeasureTimeSize(int channelId, ref int size)
    {
        if (CheckChannel("getMeasureTimeSize", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        size = MeasureTimes(Occurrences(Channels[channelId])).Count;
        return 0;
    }

    public static int getMeasureTimes(int channelId, int offset, ref int size, double[] time)
    {
        if (CheckChannel("getMeasureTimes", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        CopyOut(MeasureTimes(Occurrences(Channels[channelId])), offset, ref size, time);
        return 0;
    }

    public static int getMeasureEventSize(int channelId, ref int size)
    {
        if (CheckChannel("getMeasureEventSize", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        size = Occurrences(Channels[channelId]).Count;
        return 0;
    }

    public static int getMeasureEvents(int channelId, int offset, ref int size, string[] patternNames, string[] eventNames, int[] cycles, double[] loops, int[] counts, int[] offsets, int[] sizes)
    {
        if (CheckChannel("getMeasureEvents", channelId, false) != 0)
        {
            return PARAMETER_ERROR;
        }
        List<Occurrence> List = Occurrences(Channels[channelId]);
        int Size = size;
        CopyOut(List.Select(O => O.Pattern).ToList(), offset, ref size, patternNames);
        CopyOut(List.Select(O => O.Event).ToList(), offset, ref Size, eventNames);
        CopyOut(List.Select(O => O.Cycle).ToList(), offset, ref Size, cycles);
        CopyOut(List.Select(O => O.Loop).ToList(), offset, ref Size, loops);
        CopyOut(List.Select(O => O.Count).ToList(), offset, ref Size, counts);
        CopyOut(List.Select(O => O.Offset).ToList(), offset, ref Size, offsets);
        CopyOut(List.Select(O => O.Source.Points).ToList(), offset, ref Size, sizes);
        return 0;
    }

    public static int exportAscii(string fileName)
    {
        StringBuilder Text = new StringBuilder();
        foreach (KeyValuePair<string, Pattern> P in Patterns)
        {
            Text.AppendLine("Pattern " + P.Key + " InitV " + P.Value.InitV);
            for (int i = 0; i < P.Value.Times.Count; i++)
            {
                Text.AppendLine("  Vector " + P.Value.Times[i] + " " + P.Value.Levels[i]);
            }
            foreach (Event E in P.Value.Events)
            {
                Text.AppendLine("  MeasureEvent " + E.Name + " " + E.Time + " " + E.Points + " " + E.Interval + " " + E.Average + " " + E.RawData);
            }
            foreach (RangeEvent R in P.Value.Ranges)
            {
                Text.AppendLine("  RangeEvent " + R.Name + " " + R.Time + " " + R.Range);
            }
        }
        foreach (int Id in ChannelIdList)
        {
            foreach (KeyValuePair<string, double> Entry in Channels[Id].Sequence)
            {
                Text.AppendLine("Sequence " + Id + " " + Entry.Key + " " + Entry.Value);
            }
        }
        try
        {
            File.WriteAllText(fileName, Text.ToString());
        }
        catch (Exception e)
        {
            return Fail(FILE_ERROR, "exportAscii: " + e.Message);
        }
        return 0;
    }

    // ---- The run ----

    private static double Elapsed()
    {
        return Math.Min(Clock.Elapsed.TotalSeconds, TotalTime);
    }

    public static int execute()
    {
        if (CheckSession("execute") != 0)
        {
            return STATE_ERROR;
        }
        if (Channels.Values.All(Ch => Ch.Sequence.Count == 0))
        {
            return Fail(STATE_ERROR, "execute: no channel has a sequence");
        }
        foreach (int Id in ChannelIdList)
        {
            if (Channels[Id].Sequence.Count > 0 && !Channels[Id].Connected)
            {
                return Fail(STATE_ERROR, "execute: channel " + Id + " has a sequence but is not connected");
            }
        }
        TotalTime = Channels.Values.Max(Ch => Ch.Sequence.Sum(Entry => Patterns[Entry.Key].Duration * Entry.Value));
        Executed = true;
        Aborted = false;
        Clock.Restart();
        return 0;
    }

    public static int getStatus(ref int status, ref double elapsedTime, ref double totalTime)
    {
        if (CheckSession("getStatus") != 0)
        {
            return STATE_ERROR;
        }
        elapsedTime = Executed ? Elapsed() : 0;
        totalTime = Executed ? TotalTime : 0;
        status = !Executed ? STATUS_IDLE : Aborted ? STATUS_ABORTED : elapsedTime >= TotalTime ? STATUS_COMPLETED : STATUS_RUNNING;
        return 0;
    }

    public static int waitUntilCompleted()
    {
        if (CheckSession("waitUntilCompleted") != 0)
        {
            return STATE_ERROR;
        }
        while (Executed && !Aborted && Elapsed() < TotalTime)
        {
            Thread.Sleep(10);
        }
        return 0;
    }

    public static int abort()
    {
        if (CheckSession("abort") != 0)
        {
            return STATE_ERROR;
        }
        Clock.Stop();
        Aborted = true;
        return 0;
    }

    // Samples taken so far: those whose averaging has ended by the elapsed time.
    private static int TakenCount(List<Occurrence> List)
    {
        if (!Executed)
        {
            return 0;
        }
        double Now = Elapsed();
        int Taken = 0;
        foreach (Occurrence O in List)
        {
            foreach (double T in SampleTimes(O.Source, O.Start))
            {
                if (T + O.Source.Average > Now && Now < TotalTime)
                {
                    return Taken;
                }
                Taken++;
            }
        }
        return Taken;
    }

    public static int getMeasureValueSize(int channelId, ref int measuredSize, ref int totalSize)
    {
        if (CheckChannel("getMeasureValueSize", channelId, true) != 0)
        {
            return STATE_ERROR;
        }
        List<Occurrence> List = Occurrences(Channels[channelId]);
        measuredSize = TakenCount(List);
        totalSize = List.Sum(O => O.Source.Points);
        return 0;
    }

    // The channel's output at a time, interpolated along its waveform.
    private static double Measure(Channel Ch, List<double> Times, List<double> Levels, double Time)
    {
        double Voltage = Levels.Count > 0 ? Levels[Levels.Count - 1] : Ch.DcVoltage;
        for (int i = 0; i < Times.Count - 1; i++)
        {
            if (Time >= Times[i] && Time < Times[i + 1])
            {
                Voltage = Levels[i] + (Levels[i + 1] - Levels[i]) * (Time - Times[i]) / (Times[i + 1] - Times[i]);
                break;
            }
        }
        return Ch.MeasureMode == MEASURE_MODE_CURRENT ? Voltage / LOAD_RESISTANCE : Voltage;
    }

    public static int getMeasureValues(int channelId, int offset, ref int size, double[] time, double[] value)
    {
        if (CheckChannel("getMeasureValues", channelId, true) != 0)
        {
            return STATE_ERROR;
        }
        Channel Ch = Channels[channelId];
        List<Occurrence> List = Occurrences(Ch);
        CopyOut(MeasureTimes(List).Take(TakenCount(List)).ToList(), offset, ref size, time);
        List<double> Times = new List<double>(), Levels = new List<double>();
        Waveform(Ch, Times, Levels);
        for (int i = 0; i < size; i++)
        {
            value[i] = Measure(Ch, Times, Levels, time[i]);
        }
        return 0;
    }

    public static int getMeasureValue(int channelId, int index, ref double time, ref double value)
    {
        double[] Time = new double[1], Value = new double[1];
        int Size = 1;
        int Status = getMeasureValues(channelId, index, ref Size, Time, Value);
        if (Status == 0 && Size == 0)
        {
            return Fail(PARAMETER_ERROR, "getMeasureValue: sample " + index + " of channel " + channelId + " has not been taken");
        }
        time = Time[0];
        value = Value[0];
        return Status;
    }

    public static int isMeasureEventCompleted(int channelId, string patternName, string eventName, int cycle, double loop, int count, ref int completed, ref int index, ref int offset, ref int size)
    {
        if (CheckChannel("isMeasureEventCompleted", channelId, true) != 0)
        {
            return STATE_ERROR;
        }
        Channel Ch = Channels[channelId];
        List<Occurrence> List = Occurrences(Ch);
        int Id = List.FindIndex(O => O.Pattern == patternName && O.Event == eventName && O.Cycle == cycle && O.Loop == loop && O.Count == count);
        if (Id < 0)
        {
            return Fail(PARAMETER_ERROR, "isMeasureEventCompleted: event \"" + eventName + "\" of pattern \"" + patternName + "\" not found");
        }
        index = Id;
        offset = List[Id].Offset;
        size = List[Id].Source.Points;
        completed = TakenCount(List) >= offset + size ? EVENT_COMPLETED : EVENT_NOT_COMPLETED;
        return 0;
    }
}
