namespace WGFMU_SAMPLE_Lib
{
    using System;

    /// <summary>
    /// Exception thrown by every WGFMULib method. Message is kept exactly as given: an empty
    /// message tells the catch blocks to read the error text from the WGFMU library.
    /// </summary>
    public class WGFMULibException : Exception
    {
        private int Status;

        public WGFMULibException(int StatusCode, string Message) : base(Message)
        {
            Status = StatusCode;
        }

        /// <summary>
        /// Status code of the failure: a WGFMU library code, a VISA status, an instrument error
        /// number, or one of the library's own codes.
        /// </summary>
        public int StatusCode
        {
            get { return Status; }
        }
    }
}
