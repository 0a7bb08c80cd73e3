using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WGFMU_SAMPLE_Lib;
using Xunit;

// What the tests share: a WGFMULib, a folder of their own, and ways to read what the library gives.
public abstract class TestBase : IDisposable
{
    protected WGFMULib Lib = new WGFMULib();
    protected string Dir = Path.Combine(Path.GetTempPath(), "wgfmu-" + Guid.NewGuid().ToString("N"));

    protected TestBase()
    {
        Directory.CreateDirectory(Dir);
    }

    public void Dispose()
    {
        Lib.Close();
        foreach (Form Window in Application.OpenForms.Cast<Form>().ToList())
        {
            Window.Close();
        }
        Directory.Delete(Dir, true);
    }

    // Opens the session to the instrument and connects the channels for voltage measurement.
    protected void Online(params int[] Channels)
    {
        Lib.OnLineMode = 1;
        Lib.VisaInterfaceId = "GPIB0";
        Lib.InstrumentGpibAddress = 17;
        Lib.Init();
        foreach (int Channel in Channels)
        {
            Lib.SetupChannel(Channel, 2000, 3000, 4000, 6001, 5001, 1, 0);
            Lib.ConnectChannesl(Channel, 1);
        }
    }

    // A DC pattern "DC" on the channel, sampled Points times Interval apart from its start.
    protected void Dc(int Channel, double Volts, double Duration, double Interval, int Points)
    {
        Lib.CreateDcWaveForm("DC", Volts, Duration);
        Lib.SetSamplingMeasEvent("DC", "M", 0, Interval, Points, Interval / 10, 0, 12000);
        Lib.AddSequence(Channel, "DC", 1);
    }

    protected static void Fails(int Status, string Message, Action Call)
    {
        WGFMULibException e = Assert.Throws<WGFMULibException>(() => Call());
        Assert.Equal(Status, e.StatusCode);
        Assert.StartsWith(Message, e.Message);
    }

    // Points as "time in us:value", rounded so that sums of floating point times compare.
    protected static string Text(IEnumerable<double> Times, IEnumerable<double> Values)
    {
        return string.Join(" ", Times.Zip(Values, (T, V) => Math.Round(T * 1e6, 3).ToString(CultureInfo.InvariantCulture) + ":" + Math.Round(V, 6).ToString(CultureInfo.InvariantCulture)));
    }

    // The force points of the channel's sequence.
    protected string Waveform(int Channel)
    {
        double[] ForceTime, ForceValue, MeasTime;
        Lib.GetPatternData(Channel, out ForceTime, out ForceValue, out MeasTime);
        return Text(ForceTime, ForceValue);
    }

    // The channel's measure times with the forced value there, as ExportWavefomrData writes them.
    protected string Samples(int Channel)
    {
        int[] Channels = { Channel };
        string File = Path.Combine(Dir, "samples.csv");
        Lib.ExportWavefomrData(ref Channels, File);
        string[][] Rows = System.IO.File.ReadAllLines(File).Skip(1).Select(Row => Row.Split(',')).Where(Cells => Cells[2] != "").ToArray();
        return Text(Rows.Select(Cells => Number(Cells[2])), Rows.Select(Cells => Number(Cells[3])));
    }

    protected static double Number(string Text)
    {
        return double.Parse(Text, CultureInfo.InvariantCulture);
    }

    protected static T Window<T>(string Title) where T : Form
    {
        return Application.OpenForms.OfType<T>().First(Found => Title == null || Found.Text == Title);
    }

    // Answers the dialogs that open while Call runs: the export mode dialog (mode, or Cancel when
    // mode is -1) and then the save dialog (the file, or Cancel when it is null).
    protected static void Answer(int Mode, string File, Action Call)
    {
        Timer Clock = new Timer { Interval = 200 };
        Clock.Tick += delegate
        {
            foreach (Form Dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                List<Control> All = Controls(Dialog).ToList();
                if (Dialog is SAVEFILEMODE)
                {
                    if (Mode >= 0)
                    {
                        All.OfType<RadioButton>().ElementAt(Mode).Checked = true;
                    }
                    ((Button)(Mode >= 0 ? Dialog.AcceptButton : Dialog.CancelButton)).PerformClick();
                }
                else if (Dialog.Modal)
                {
                    All.OfType<ComboBox>().First(Box => Box.GetType() == typeof(ComboBox) && Box.Text == "").Text = File ?? "";
                    ((Button)(File != null ? Dialog.AcceptButton : Dialog.CancelButton)).PerformClick();
                }
            }
        };
        Clock.Start();
        try
        {
            Call();
        }
        finally
        {
            Clock.Stop();
        }
    }

    private static IEnumerable<Control> Controls(Control Parent)
    {
        foreach (Control Child in Parent.Controls)
        {
            yield return Child;
            foreach (Control Grandchild in Controls(Child))
            {
                yield return Grandchild;
            }
        }
    }
}
