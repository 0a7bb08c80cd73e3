// Stand-in for VISA (the visa32 declarations) and for the instrument's command interface behind
// it, which can't be had here. It simulates one instrument, the same one that the WGFMU stand-in
// simulates: WGFMU modules in slots 1 and 2 (channels 101, 102, 201, 202) and an SMU in slot 3.
// Each line written is taken as a command; a query's reply waits until viRead takes it.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public static class visa32
{
    public const int VI_SUCCESS = 0;
    public const int VI_ERROR_TMO = -1073807339;
    public const int VI_ERROR_RSRC_NFOUND = -1073807343;
    public const int VI_ERROR_INV_OBJECT = -1073807346;

    private const int SMU_SLOT = 3;

    private static int NextSession = 1;
    private static HashSet<int> Sessions = new HashSet<int>();
    private static string Reply = null;
    private static Queue<string> Errors = new Queue<string>();
    private static bool SmuEnabled = false;

    public static int viOpenDefaultRM(out int sesn)
    {
        sesn = NextSession++;
        Sessions.Add(sesn);
        return VI_SUCCESS;
    }

    public static int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi)
    {
        vi = 0;
        if (!Sessions.Contains(sesn))
        {
            return VI_ERROR_INV_OBJECT;
        }
        if (!Regex.IsMatch(viDesc, @"^[A-Za-z]+\d*::\d+::INSTR$"))
        {
            return VI_ERROR_RSRC_NFOUND;
        }
        vi = NextSession++;
        Sessions.Add(vi);
        return VI_SUCCESS;
    }

    public static int viClose(int vi)
    {
        return Sessions.Remove(vi) ? VI_SUCCESS : VI_ERROR_INV_OBJECT;
    }

    public static int viWrite(int vi, byte[] buffer, int count, out int retCount)
    {
        retCount = 0;
        if (!Sessions.Contains(vi))
        {
            return VI_ERROR_INV_OBJECT;
        }
        foreach (string Line in Encoding.ASCII.GetString(buffer, 0, count).Split('\n'))
        {
            if (Line.Trim() != "")
            {
                Execute(Line.Trim());
            }
        }
        retCount = count;
        return VI_SUCCESS;
    }

    public static int viRead(int vi, byte[] buffer, int count, out int retCount)
    {
        retCount = 0;
        if (!Sessions.Contains(vi))
        {
            return VI_ERROR_INV_OBJECT;
        }
        if (Reply == null)
        {
            return VI_ERROR_TMO;
        }
        byte[] Bytes = Encoding.ASCII.GetBytes(Reply + "\n");
        retCount = System.Math.Min(count, Bytes.Length);
        System.Array.Copy(Bytes, buffer, retCount);
        Reply = null;
        return VI_SUCCESS;
    }

    // The instrument: one command a line, "NAME arg,arg,...".
    private static void Execute(string Command)
    {
        string[] Words = Command.Split(new char[] { ' ' }, 2);
        string[] Args = Words.Length > 1 ? Words[1].Split(',') : new string[0];
        int Slot;

        if (Command == "UNT?")
        {
            string[] Units = new string[10];
            for (int i = 0; i < Units.Length; i++)
            {
                Units[i] = (i == 0 || i == 1) ? "WGFMU,1" : (i == SMU_SLOT - 1) ? "SMU,1" : "0,0";
            }
            Reply = string.Join(";", Units);
        }
        else if (Command == "ERRX?")
        {
            Reply = Errors.Count > 0 ? Errors.Dequeue() : "0,\"No Error.\"";
        }
        else if ((Words[0] == "CN" || Words[0] == "DV" || Words[0] == "CL") && Args.Length > 0 && int.TryParse(Args[0], out Slot))
        {
            if (Slot != SMU_SLOT)
            {
                Errors.Enqueue("101,\"Slot " + Slot + " holds no SMU.\"");
            }
            else if (Words[0] == "DV" && !SmuEnabled)
            {
                Errors.Enqueue("102,\"SMU " + Slot + " is not enabled.\"");
            }
            else if (Words[0] != "DV")
            {
                SmuEnabled = Words[0] == "CN";
            }
        }
        else
        {
            Errors.Enqueue("100,\"Undefined command: " + Command + "\"");
        }
    }
}
