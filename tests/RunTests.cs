using System.IO;
using System.Linq;
using System.Threading;
using WGFMU_SAMPLE_Lib;
using Xunit;

// The run and the ways its results come back.
public class RunTests : TestBase
{
    private int[] Channel101 = { 101 };

    // Channel 101 ramps from 0 V to 1 V over each 1 ms repetition of pattern "P", so every sample
    // reads its own time in ms: event "A" samples at 0.2 and 0.3 ms, event "B" at 0.6 ms.
    private void RampOn101(double Repetitions)
    {
        Online(101);
        Lib.CreateRampSweepWaveform("P", 0, 0, 0, 0, 0, 1, 1, 1e-3, 0, 0, 1, 0);
        Lib.SetSamplingMeasEvent("P", "A", 0, 1e-4, 2, 1e-5, 2e-4, 12000);
        Lib.SetSamplingMeasEvent("P", "B", 0, 1e-4, 1, 1e-5, 6e-4, 12000);
        Lib.AddSequence(101, "P", Repetitions);
    }

    // Channel 101 with pattern "P" (events A and B) as in RampOn101, channel 102 with five
    // samples of 2 V in pattern "DC" (event M), and channel 201 with no events.
    private int[] ThreeChannels(double Repetitions)
    {
        RampOn101(Repetitions);
        Lib.SetupChannel(102, 2000, 3000, 4000, 6001, 5001, 1, 0);
        Lib.ConnectChannesl(102, 1);
        Dc(102, 2, 1e-3, 1e-4, 5);
        return new[] { 101, 102, 201 };
    }

    private string[] Read(string Name)
    {
        return File.ReadAllLines(Path.Combine(Dir, Name));
    }

    // Clicks Abort in the progress window 0.7 s after the retrieval starts.
    private void ClickAbortSoon()
    {
        System.Windows.Forms.Timer Clock = new System.Windows.Forms.Timer { Interval = 700 };
        Clock.Tick += delegate
        {
            Clock.Stop();
            Window<WGFMU_PROGRESS>(null).Controls.OfType<System.Windows.Forms.Button>().Single().PerformClick();
        };
        Clock.Start();
    }

    [Fact]
    public void ExecutedSequenceReportsItsElapsedAndTotalTime()
    {
        Online(101);
        Lib.CreateDcWaveForm("DC", 1, 2e-2);
        Lib.AddSequence(101, "DC", 2);
        Lib.ExecuteMeasurement();
        double Elapsed = -1, Total = 0;
        Lib.GetTimeInfo(ref Elapsed, ref Total);
        Assert.Equal(4e-2, Total, 12);
        Assert.InRange(Elapsed, 0, 4e-2);

        Thread.Sleep(100);
        Lib.GetTimeInfo(ref Elapsed, ref Total);
        Assert.Equal(Total, Elapsed);
        Lib.Close();
        Fails(-2, "GetTimeInfo():getStatus: no session is open", () => Lib.GetTimeInfo(ref Elapsed, ref Total));
    }

    [Fact]
    public void RetrieveResultsWaitsForTheWholeRun()
    {
        Online(101);
        Dc(101, 1, 5e-2, 1e-2, 5);
        Lib.ExecuteMeasurement();
        double[][] Times, Values;
        Lib.RetrieveResults(ref Channel101, out Times, out Values);
        double Elapsed = 0, Total = 0;
        Lib.GetTimeInfo(ref Elapsed, ref Total);
        Assert.Equal(5e-2, Elapsed, 12);
        Assert.Equal("0:1 10000:1 20000:1 30000:1 40000:1", Text(Times[0], Values[0]));

        int[] Unknown = { 301 };
        Fails(-1, "RetrieveResults:getMeasureTimeSize: channel 301 does not exist", () => Lib.RetrieveResults(ref Unknown, out Times, out Values));
    }

    [Fact]
    public void ChannelResultsFillGridsChannelFilesAndTheResultsBlock()
    {
        ThreeChannels(1);
        Lib.ExecuteMeasurement();
        int[] Channels = { 101, 102 };
        Lib.RetrieveResultsByChannelRealTime(ref Channels, Path.Combine(Dir, "run.csv"));

        Assert.Equal(new[] { "2E-04,2.000000E-001", "3E-04,3.000000E-001", "6E-04,6.000000E-001" }, Read("run_Channel101.csv"));
        Assert.Equal(5, Read("run_Channel102.csv").Length);
        Assert.Equal(new[] { "<Results>", "101 Time (s),101 Value,102 Time (s),102 Value,",
            "2E-04,2.000000E-001,0E+00,2.000000E+000,", "3E-04,3.000000E-001,1E-04,2.000000E+000,", "6E-04,6.000000E-001,2E-04,2.000000E+000,",
            "0,0,3E-04,2.000000E+000,", "0,0,4E-04,2.000000E+000,", "</Results>" }, Read("run.csv"));
        DATAVIEW Grid = Window<DATAVIEW>(null);
        Assert.Equal("101 Value", Grid.dataGridViewResult.Columns[1].HeaderText);
        Assert.Equal("6E-04", Grid.dataGridViewResult[0, 2].Value);
        Assert.Equal("6.000000E-001", Grid.dataGridViewResult[1, 2].Value);
    }

    [Fact]
    public void EventTableHasOneEntryPerOccurrence()
    {
        RampOn101(2);
        Dc(101, 1, 1e-3, 1e-4, 4);
        string[][] Patterns, Events;
        int[][] Cycles, Counts, Offsets, Sizes;
        double[][] Loops;
        Lib.GetEventsInfo(ref Channel101, out Patterns, out Events, out Cycles, out Loops, out Counts, out Offsets, out Sizes);

        Assert.Equal(new[] { "P", "P", "P", "P", "DC" }, Patterns[0]);
        Assert.Equal(new[] { "A", "B", "A", "B", "M" }, Events[0]);
        Assert.Equal(new[] { 0, 0, 0, 0, 1 }, Cycles[0]);
        Assert.Equal(new[] { 0.0, 0, 1, 1, 0 }, Loops[0]);
        Assert.Equal(new[] { 0, 1, 0, 1, 0 }, Counts[0]);
        Assert.Equal(new[] { 0, 2, 3, 5, 6 }, Offsets[0]);
        Assert.Equal(new[] { 2, 1, 2, 1, 4 }, Sizes[0]);
    }

    [Fact]
    public void EventResultsGiveAGridAndAFilePerEvent()
    {
        RampOn101(1);
        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByEvent(ref Channel101, Path.Combine(Dir, "ev.csv"));
        Assert.Equal(new[] { "2E-04,2.000000E-001", "3E-04,3.000000E-001" }, Read("ev_A-0_0_0_101.csv"));
        Assert.Equal(new[] { "6E-04,6.000000E-001" }, Read("ev_B-0_0_1_101.csv"));
        Assert.Equal(new[] { "<Results>", "A000 Time [s],A000 Value,B001 Time [s],B001 Value,",
            "2E-04,2E-01,6E-04,6E-01,", "3E-04,3E-01,,,", "</Results>" }, Read("ev.csv"));
        Assert.Equal("6.000000E-01", Window<DATAVIEW>("Channel 101").dataGridViewResult[3, 0].Value);

        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByEventRealTtime(ref Channel101, Path.Combine(Dir, "rt.csv"));
        Assert.Equal(new[] { "2E-04,2.000000E-001", "3E-04,3.000000E-001" }, Read("rt_A_0_0_0_101.csv"));
        Assert.Equal(Read("ev.csv"), Read("rt.csv"));

        Lib.ExecuteMeasurement();
        Lib.NBTIRetrieveResultsByEventRealTtime(ref Channel101, Path.Combine(Dir, "nbti.csv"));
        Assert.Equal(new[] { "6E-04,6.000000E-001" }, Read("nbti_B_0_0_1_101.csv"));
        Assert.Equal(new[] { "<Results>", " ,A:0:0:0 Value,B:0:0:1 Value,", "Time (s),2E-04,6E-04,",
            "2E-04,2E-01,6E-01,", "3E-04,3E-01,,", "</Results>" }, Read("nbti.csv"));
    }

    [Fact]
    public void EventResultsTakeChannelsWithDifferentEventCounts()
    {
        int[] Channels = ThreeChannels(1);
        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByEvent(ref Channels, Path.Combine(Dir, "ev.csv"));
        Assert.Equal(5, Read("ev_M-0_0_0_102.csv").Length);
        Assert.Equal(new[] { "<Results>", "A000 Time [s],A000 Value,B001 Time [s],B001 Value,M000 Time [s],M000 Value,",
            "2E-04,2E-01,6E-04,6E-01,0E+00,2E+00,", "3E-04,3E-01,,,1E-04,2E+00,",
            ",,,,2E-04,2E+00,", ",,,,3E-04,2E+00,", ",,,,4E-04,2E+00,", "</Results>" }, Read("ev.csv"));

        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByEventRealTtime(ref Channels, Path.Combine(Dir, "rt.csv"));
        Assert.Equal(Read("ev.csv"), Read("rt.csv"));

        Lib.ExecuteMeasurement();
        Lib.NBTIRetrieveResultsByEventRealTtime(ref Channels, Path.Combine(Dir, "nbti.csv"));
        Assert.Equal(new[] { "<Results>", " ,A:0:0:0 Value,B:0:0:1 Value,M:0:0:0 Value,", "Time (s),2E-04,6E-04,0E+00,",
            "2E-04,2E-01,6E-01,2E+00,", "3E-04,3E-01,,2E+00,", "2E-04,,,2E+00,", "3E-04,,,2E+00,", "4E-04,,,2E+00,", "</Results>" }, Read("nbti.csv"));
    }

    [Fact]
    public void AbortEndsTheRetrievalsByEventAndByPattern()
    {
        Online(101);
        Lib.CreateDcWaveForm("DC", 1, 10);
        Lib.SetSamplingMeasEvent("DC", "A", 0, 1e-2, 2, 1e-3, 0, 12000);
        Lib.SetSamplingMeasEvent("DC", "B", 0, 1e-2, 2, 1e-3, 5, 12000);
        Lib.AddSequence(101, "DC", 1);
        Lib.ExecuteMeasurement();
        ClickAbortSoon();
        Lib.RetrieveResultsByEvent(ref Channel101, Path.Combine(Dir, "ev.csv"));

        Assert.Equal(new[] { "0E+00,1.000000E+000", "1E-02,1.000000E+000" }, Read("ev_A-0_0_0_101.csv"));
        Assert.False(File.Exists(Path.Combine(Dir, "ev_B-0_0_1_101.csv")));

        // The live retrievals by event and by pattern end there too, with no combined file of
        // samples never taken.
        Lib.ExecuteMeasurement();
        ClickAbortSoon();
        Lib.RetrieveResultsByEventRealTtime(ref Channel101, Path.Combine(Dir, "rt.csv"));
        Assert.Equal(2, Read("rt_A_0_0_0_101.csv").Length);
        Assert.False(File.Exists(Path.Combine(Dir, "rt.csv")));
        Lib.ExecuteMeasurement();
        ClickAbortSoon();
        Lib.RetrieveResultsByPatternRealTime(ref Channel101, Path.Combine(Dir, "pat.csv"), 0);
        Assert.Equal(2, Read("pat_DC_0_0_101.csv").Length);
        Assert.False(File.Exists(Path.Combine(Dir, "pat.csv")));
    }

    [Fact]
    public void PatternResultsTakeChannelsWithDifferentBlockCounts()
    {
        int[] Channels = ThreeChannels(2);
        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByPatternRealTime(ref Channels, Path.Combine(Dir, "pat.csv"), 0);
        Assert.Equal(5, Read("pat_DC_0_0_102.csv").Length);
        Assert.Equal(new[] { "<Results>", "P:0:0 Time [s],P:0:0 Value,P:0:1 Time [s],P:0:1 Value,DC:0:0 Time [s],DC:0:0 Value,",
            "2E-04,2E-01,1.2E-03,2E-01,0E+00,2E+00,", "3E-04,3E-01,1.3E-03,3E-01,1E-04,2E+00,", "6E-04,6E-01,1.6E-03,6E-01,2E-04,2E+00,",
            ",,,,3E-04,2E+00,", ",,,,4E-04,2E+00,", "</Results>" }, Read("pat.csv"));

        Lib.ExecuteMeasurement();
        Lib.NBTIRetrieveResultsByPatternRealTime(ref Channels, Path.Combine(Dir, "nbti.csv"), 0);
        Assert.Equal(new[] { "<Results>", " ,P:0:0 Value,P:0:1 Value,DC:0:0 Value,", "Time (s),2E-04,1.2E-03,0E+00,",
            "2E-04,2E-01,2E-01,2E+00,", "3E-04,3E-01,3E-01,2E+00,", "6E-04,6E-01,6E-01,2E+00,", "3E-04,,,2E+00,", "4E-04,,,2E+00,", "</Results>" }, Read("nbti.csv"));
    }

    [Fact]
    public void PatternResultsGiveAFilePerPatternBlock()
    {
        RampOn101(2);
        Lib.ExecuteMeasurement();
        Lib.RetrieveResultsByPatternRealTime(ref Channel101, Path.Combine(Dir, "pat.csv"), 1e-4);
        Assert.Equal(new[] { "1E-04,2.000000E-001", "2E-04,3.000000E-001", "5E-04,6.000000E-001" }, Read("pat_P_0_0_101.csv"));
        Assert.Equal(new[] { "1.1E-03,2.000000E-001", "1.2E-03,3.000000E-001", "1.5E-03,6.000000E-001" }, Read("pat_P_0_1_101.csv"));
        Assert.Equal(new[] { "<Results>", "P:0:0 Time [s],P:0:0 Value,P:0:1 Time [s],P:0:1 Value,",
            "1E-04,2E-01,1.1E-03,2E-01,", "2E-04,3E-01,1.2E-03,3E-01,", "5E-04,6E-01,1.5E-03,6E-01,", "</Results>" }, Read("pat.csv"));
        Assert.Equal("1.1E-03", Window<DATAVIEW>("Channel 101").dataGridViewResult[2, 0].Value);

        // A shorter block after them leaves one empty cell in the rows it has no sample for.
        Dc(101, 1, 1e-3, 1e-4, 2);
        Lib.ExecuteMeasurement();
        Lib.NBTIRetrieveResultsByPatternRealTime(ref Channel101, Path.Combine(Dir, "nbti.csv"), 1e-4);
        Assert.Equal(new[] { "<Results>", " ,P:0:0 Value,P:0:1 Value,DC:1:0 Value,", "Time (s),2E-04,1.2E-03,2E-03,",
            "1E-04,2E-01,2E-01,1E+00,", "2E-04,3E-01,3E-01,1E+00,", "5E-04,6E-01,6E-01,,", "</Results>" }, Read("nbti.csv"));
    }

    [Fact]
    public void AbortEndsTheLiveRunWithTheSamplesTakenSoFar()
    {
        Online(101);
        Dc(101, 1, 10, 1e-2, 1000);
        Lib.ExecuteMeasurement();
        ClickAbortSoon();
        Lib.RetrieveResultsByChannelRealTime(ref Channel101, Path.Combine(Dir, "run.csv"));

        int Taken = Read("run_Channel101.csv").Length;
        Assert.InRange(Taken, 1, 500);
        Assert.Equal(Taken + 3, Read("run.csv").Length);
        double Elapsed = 0, Later = 0, Total = 0;
        Lib.GetTimeInfo(ref Elapsed, ref Total);
        Thread.Sleep(100);
        Lib.GetTimeInfo(ref Later, ref Total);
        Assert.Equal(Elapsed, Later);
    }
}
