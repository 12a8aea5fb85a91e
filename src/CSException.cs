/*
 * Two exception types that SendLogFile throws and Program maps to separate exit codes.
 */
using System;

namespace BfLoggerc
{
    public class InializeLogException : Exception
    {
        public InializeLogException()
        {
        }
    }

    public class ParseLogFileException : Exception
    {
        public ParseLogFileException()
        {
        }
    }
}
