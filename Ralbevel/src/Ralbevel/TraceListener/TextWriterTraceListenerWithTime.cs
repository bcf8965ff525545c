/*
 * A text writer trace listener that starts each line with the local date and time.
 */
using System;
using System.Globalization;
using System.IO;

namespace Ralbevel.TraceListener
{
    public class TextWriterTraceListenerWithTime : System.Diagnostics.TextWriterTraceListener
    {
        private bool atLineStart = true;

        public TextWriterTraceListenerWithTime(Stream stream)
            : base(stream)
        {
        }

        public override void Write(string message)
        {
            if (atLineStart)
            {
                atLineStart = false;
                base.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ", CultureInfo.InvariantCulture));
            }
            base.Write(message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
            base.WriteLine(string.Empty);
            atLineStart = true;
        }
    }
}
