using System;
using System.IO;
using WGFMU_SAMPLE_Lib;

// Measures a pulse sweep on channel 101 and saves the results, as a caller of WGFMULib would.
class Program
{
    static int Main()
    {
        WGFMULib Lib = new WGFMULib();
        int[] Channels = { 101 };
        double MeasOrigin = 0;
        string ResultsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Results.csv");

        try
        {
            Lib.OnLineMode = 1;
            Lib.VisaInterfaceId = "GPIB0";
            Lib.InstrumentGpibAddress = 17;
            Lib.Init();

            // Channel 101: voltage measurement, connected.
            Lib.SetupChannel(101, 2000, 3000, 4000, 6001, 5001, 1, 0);
            Lib.ConnectChannesl(101, 1);

            // Ten pulses from 0.1 V to 1 V, 1 ms apart, each measured on its top.
            Lib.CreatePulseSweepSource(1, "Pulse", "Meas", 0, 0, 1e-4, 1e-6, 1e-4, 0, 0.1, 1.0, 10,
                1e-3, 5e-4, 1e-5, 1e-5, 1e-4, 2e-4, 1e-4, 1e-4, 0, 1e-6, 1e-4, 0, 0, ref MeasOrigin);
            Lib.AddSequence(101, "Pulse", 1);

            Lib.ExecuteMeasurement();
            Lib.RetrieveResultsByChannelRealTime(ref Channels, ResultsFile);
            Lib.Close();

            Console.WriteLine(ResultsFile);
            Console.WriteLine(File.ReadAllLines(ResultsFile).Length + " lines");
            return 0;
        }
        catch (WGFMULibException e)
        {
            Console.WriteLine("Error " + e.StatusCode + ": " + e.Message);
            return 1;
        }
    }
}
