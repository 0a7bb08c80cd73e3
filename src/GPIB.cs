namespace WGFMU_SAMPLE_Lib
{
    using System.Text;

    /// <summary>
    /// Connection to the instrument's command interface over VISA: one session at a time, one
    /// command or reply per line.
    /// </summary>
    public class GPIB
    {
        private int ResourceManager = 0;
        private int Session = 0;

        /// <summary>
        /// Opens a VISA session to an address such as "GPIB0::17::INSTR".
        /// </summary>
        public void Open(string address)
        {
            int Status = visa32.viOpenDefaultRM(out ResourceManager);

            if (Status >= 0)
            {
                Status = visa32.viOpen(ResourceManager, address, 0, 2000, out Session);
            }
            if (Status < 0)
            {
                Session = 0;
                throw new WGFMULibException(Status, "VISA ERROR: cannot open " + address);
            }
        }

        /// <summary>
        /// Writes one command line. Returns the VISA status, negative on failure.
        /// </summary>
        public int sendCmd(string command)
        {
            byte[] Buffer = Encoding.ASCII.GetBytes(command + "\n");
            int Written;

            return visa32.viWrite(Session, Buffer, Buffer.Length, out Written);
        }

        /// <summary>
        /// Reads one reply line without its line end. Returns the VISA status, negative on failure.
        /// </summary>
        public int queryStr(out string reply)
        {
            byte[] Buffer = new byte[4096];
            int Read;
            int Status = visa32.viRead(Session, Buffer, Buffer.Length, out Read);

            reply = Encoding.ASCII.GetString(Buffer, 0, Read).TrimEnd('\r', '\n');
            return Status;
        }

        /// <summary>
        /// Reads the instrument's oldest error and throws it when there is one.
        /// </summary>
        public void ErrorCheck()
        {
            string Reply;
            int Status = sendCmd("ERRX?");

            if (Status >= 0)
            {
                Status = queryStr(out Reply);
                if (Status >= 0)
                {
                    string[] Fields = Reply.Split(new char[] { ',' }, 2);
                    int Code = int.Parse(Fields[0]);

                    if (Code != 0)
                    {
                        throw new WGFMULibException(Code, Fields[1].Trim('"'));
                    }
                    return;
                }
            }
            throw new WGFMULibException(Status, "VISA ERROR");
        }

        /// <summary>
        /// Ends the session, if one is open.
        /// </summary>
        public void Close()
        {
            if (Session != 0)
            {
                visa32.viClose(Session);
                visa32.viClose(ResourceManager);
                Session = 0;
            }
        }
    }
}
