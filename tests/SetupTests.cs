/*
 * Tests WGFMULib's setup calls: the application check on a settings file, clearing a settings
 * form, offline and online Init, self-calibration and self-test, channel setup and connection, and
 * bias through a WGFMU channel or an SMU slot. Each test gets its own library object and temporary
 * folder from TestBase. Online opens a session at GPIB address 17 before any call that needs the
 * instrument. Failures go through Fails, which checks the status code and the start of the
 * message.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WGFMU_SAMPLE_Lib;
using Xunit;

// Settings helpers, session, self-calibration and self-test, channel setup, bias.
public class SetupTests : TestBase
{
    [Fact]
    public void CheckApplicationTypePassesOnlyAFileForThisApplication()
    {
        string File = Path.Combine(Dir, "settings.txt");
        // The tag line may carry surrounding spaces, but the line after it must equal the name
        // exactly: the later file with a trailing space after the name gives a mismatch even
        // though the name is right.
        System.IO.File.WriteAllText(File, "<Settings>\n  <Application>  \nPulse IV\n");
        Lib.CheckApplicationType("Pulse IV", File);

        Fails(WGFMULib.WGFMU_SAMPLE_LIB_ERROR, "Application mismatch.", () => Lib.CheckApplicationType("NBTI", File));
        System.IO.File.WriteAllText(File, "<Application>\nPulse IV \n");
        Fails(WGFMULib.WGFMU_SAMPLE_LIB_ERROR, "Application mismatch.", () => Lib.CheckApplicationType("Pulse IV", File));
        System.IO.File.WriteAllText(File, "<Settings>\nPulse IV\n");
        Fails(WGFMULib.WGFMU_SAMPLE_LIB_ERROR, "Application section was not found.", () => Lib.CheckApplicationType("Pulse IV", File));
        System.IO.File.WriteAllText(File, "<Application>\n");
        // A tag with no line after it gives the same message as a missing tag, but with the
        // general exception status instead of the library error status.
        Fails(WGFMULib.GENERAL_EXCEPTION_ERROR, "Application section was not found.", () => Lib.CheckApplicationType("Pulse IV", File));
    }

    [Fact]
    public void ClearSettingsResetsEveryControlOfTheForm()
    {
        Form Settings = new Form();
        Panel Group = new Panel();
        TextBox Nested = new TextBox { Text = "5e-6" };
        TextBox Top = new TextBox { Text = "abc" };
        ComboBox Mode = new ComboBox();
        CheckBox Enable = new CheckBox { Checked = true };
        RadioButton Dual = new RadioButton { Checked = true };
        DataGridView Grid = new DataGridView { ColumnCount = 2, RowCount = 2 };
        Mode.Items.AddRange(new object[] { "Linear", "Log10" });
        Mode.SelectedIndex = 1;
        Grid[0, 0].Value = "name";
        Grid[1, 0].Value = "1.5";
        Group.Controls.Add(Nested);
        Settings.Controls.AddRange(new Control[] { Group, Top, Mode, Enable, Dual, Grid });

        // The TextBox inside the Panel is reset too, so nested containers are walked. In the grid
        // the first column keeps its value and the second column is emptied.
        Lib.ClearSettings(Settings);

        Assert.Equal("0", Nested.Text);
        Assert.Equal("0", Top.Text);
        Assert.Equal(-1, Mode.SelectedIndex);
        Assert.False(Enable.Checked);
        Assert.False(Dual.Checked);
        Assert.Equal("name", Grid[0, 0].Value);
        Assert.Null(Grid[1, 0].Value);
    }

    [Fact]
    public void OnlineInitOpensTheSessionAndReadsChannelsAndModules()
    {
        // Set before Online so that the log is already open when Init runs and later failures are
        // written to it.
        Lib.LogFileEnable = 1;
        Online();

        Assert.Equal(new[] { 101, 102, 201, 202 }, Lib.ChannelIds);
        Assert.Equal(10, Lib.Modules.Length);
        // Modules holds 10 entries; slots 1 and 2 hold WGFMUs, slot 3 an SMU and slot 4 nothing,
        // which the SMU bias test relies on.
        Assert.Equal(new[] { "WGFMU,1", "WGFMU,1", "SMU,1", "0,0" }, Lib.Modules.Take(4));
        int Result = -1, Size = 256;
        string Message;
        Lib.SelfTest(ref Result, out Message, ref Size);
        Assert.Equal(0, Result);

        // While the log is open, the instrument library writes each failure into it.
        Fails(-1, "UpdateChannel():updateChannel: channel 301 does not exist", () => Lib.UpdateChannel(301));
        string Log = Path.Combine(Application.StartupPath, "WgfmuLog.txt");
        Assert.Contains("updateChannel: channel 301 does not exist", System.IO.File.ReadAllText(Log));
        // Deleted so that later tests do not read this test's entries.
        System.IO.File.Delete(Log);
    }

    [Fact]
    public void OfflineInitClearsTheSetupAndOpensNoSession()
    {
        // OnLineMode is left unset, so Init opens no session.
        Lib.Init();
        Lib.CreateDcWaveForm("DC", 1, 1e-3);
        Lib.Clear();
        // Creating "DC" a second time succeeds only because Clear removed the first pattern.
        Lib.CreateDcWaveForm("DC", 1, 1e-3);
        int Result = -1, Size = 256;
        string Message;
        Fails(-2, "Selftest():doSelfTest: no session is open", () => Lib.SelfTest(ref Result, out Message, ref Size));

        Lib.Init();
        // A second Init discards the pattern made before it, so the lookup finds no "DC".
        Fails(-1, "GetPatternDuration:getPatternForceValueSize: pattern \"DC\" not found", () => { double D; Lib.GetPatternDuration("DC", out D); });
    }

    [Fact]
    public void InitFailsWhereNoInstrumentAnswers()
    {
        Lib.OnLineMode = 1;
        Lib.VisaInterfaceId = "";
        Lib.InstrumentGpibAddress = 17;
        // With an empty interface id the address becomes "::17::INSTR", and no instrument answers
        // there.
        Fails(-1, "Init():openSession: no instrument answers at \"::17::INSTR\"", () => Lib.Init());
    }

    [Fact]
    public void SelfCalibrationAndSelfTestReportEachChannel()
    {
        Online();
        int Result = -1, Size = 256;
        string Message;
        Lib.SelfCalibration(ref Result, out Message, ref Size);
        Assert.Equal(0, Result);
        Assert.Contains("Channel 202: self-calibration passed", Message);
        // On return, Size holds the length of the message.
        Assert.Equal(Message.Length, Size);
        Lib.SelfTest(ref Result, out Message, ref Size);
        Assert.Contains("Channel 101: self-test passed", Message);
    }

    [Fact]
    public void SetupChannelAndConnectChannelLetTheChannelRun()
    {
        Online();
        Lib.SetupChannel(101, 2000, 3000, 4001, 6001, 5001, 1, 1e-9);
        Lib.UpdateChannel(101);
        Dc(101, 1, 1e-3, 1e-4, 3);
        Lib.ConnectChannesl(101, 1);
        Lib.ConnectChannesl(101, 2);
        Lib.ExecuteMeasurement();

        // In current measurement mode the 1 V output reads as 1 uA through the 1 MOhm load.
        int[] Channels = { 101 };
        string File = Path.Combine(Dir, "dc.csv");
        Lib.RetrieveResultsByChannelRealTime(ref Channels, File);
        // The third line of the CSV holds a sample, and its second cell holds the measured
        // current.
        Assert.Equal("1.000000E-006", System.IO.File.ReadAllLines(File)[2].Split(',')[1]);

        Lib.ConnectChannesl(101, 0);
        // Disconnecting leaves the sequence on the channel, so execution fails with status -2
        // instead of running.
        Fails(-2, "ExecuteMeasurement():execute: channel 101 has a sequence but is not connected", () => Lib.ExecuteMeasurement());
    }

    [Fact]
    public void ChannelSetupRejectsUnknownChannelsAndStatus()
    {
        Online();
        Fails(-1, "SetupChannel():setOperationMode: channel 301 does not exist", () => Lib.SetupChannel(301, 2000, 3000, 4000, 6001, 5001, 1, 0));
        // Online runs Init again before each check, so every check starts from a freshly opened
        // session.
        Online();
        Fails(-1, "SetupChannel():setMeasureMode: measure mode 4005", () => Lib.SetupChannel(101, 2000, 3000, 4005, 6001, 5001, 1, 0));
        Online();
        Fails(-1, "ConnectChannel()::Status must be 0 or 1", () => Lib.ConnectChannesl(101, 3));
        Online();
        Fails(-1, "ConnectChannel():connect: channel 301 does not exist", () => Lib.ConnectChannesl(301, 1));
    }

    [Fact]
    public void BiasThroughAWgfmuChannelConnectsItUntilStopped()
    {
        Online();
        Lib.CreateDcWaveForm("DC", 1, 1e-3);
        Lib.AddSequence(102, "DC", 1);
        Lib.ForceBias(1, 102, 1.5, 0);
        Lib.ExecuteMeasurement();

        // A WGFMU channel bias needs no GPIB session, so a wrong VISA address does not matter.
        Lib.VisaInterfaceId = "";
        // Stopping the bias disconnects channel 102 while its DC sequence stays, so the next
        // execution fails.
        Lib.StopBias(1, 102);
        Fails(-2, "ExecuteMeasurement():execute: channel 102 has a sequence but is not connected", () => Lib.ExecuteMeasurement());
    }

    [Fact]
    public void BiasThroughTheSmuUsesItsSlotOnly()
    {
        Online();
        // Slot 3 holds the SMU (the third Modules entry is "SMU,1"), so both the mode 2 and the
        // mode 0 bias are accepted there.
        Lib.ForceBias(2, 3, 1.5, 0.01);
        Lib.StopBias(2, 3);
        Lib.ForceBias(0, 3, 1.5, 0.01);

        // Slot 1 holds a WGFMU and slot 4 holds nothing, so the SMU check fails with status 101
        // for both ForceBias and StopBias.
        Fails(101, "ForceBias()::SMUErrorCheck()::\"Slot 1 holds no SMU.\"", () => Lib.ForceBias(2, 1, 1.5, 0.01));
        Fails(101, "StopBias()::SMUErrorCheck()::\"Slot 4 holds no SMU.\"", () => Lib.StopBias(2, 4));
    }
}
