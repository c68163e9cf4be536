/*
 * Command-line entry that compresses args[0] into args[1] at quality args[2], with optional
 * password, watermark text and stamped page count, returning pdfCompress's code.
 */
using System;

namespace PubOperate
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 2)
            {
                OperPdf operPdf = new OperPdf();
                // A non-numeric args[5] makes Int32.Parse throw out of Main.
                return operPdf.pdfCompress(args[0], args[1], args[2], args.Length > 3 ? args[3] : null,
                    args.Length > 4 ? args[4] : null, args.Length > 5 ? Int32.Parse(args[5]) : 0);
            }

            // With fewer than three arguments nothing runs and the exit code is 0.
            return 0;
        }
    }
}
