/*
 * Command-line entry point that parses options, validates them, loads the file named by -f into a
 * SendLogFile and sends it, returning an ErrorCode as the exit code. Each stage returns early with
 * its own code, so the exit code shows which step failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BfLoggerc
{
    /// <summary>
    /// Exit codes are the member ordinals, so r_Succsess is 0 and r_WriteLogError is 5.
    /// </summary>
    public enum ErrorCode
    {
        r_Succsess,
        r_ParamError,
        r_NotFindFile,
        r_InializeLogError,
        r_ParseLogFileError,
        r_WriteLogError
    }

    class Program
    {
        static int Main(string[] args)
        {
            string[] options = { "-i", "-a", "-v", "-f", "-c" };

            // Each option takes the argument after its first case-insensitive match, or null if
            // the option is absent or last: "-i abc -f x.log" gives -i=abc and -f=x.log.
            Dictionary<string, string> parsArgs = options.ToDictionary(
                opt => opt,
                opt => args.SkipWhile(ags => ags.ToLower() != opt).Skip(1).FirstOrDefault());

            Dictionary<string, string> addLogDic = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(parsArgs["-c"]))
            {
                try
                {
                    // Entries split on their first '=', so "a=1;b=x=y" gives a=1 and b=x=y; an
                    // entry without '=' or a repeated key throws and becomes r_ParamError.
                    addLogDic = parsArgs["-c"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(item => item.Split(new char[] { '=' }, 2)).ToDictionary(x => x[0], x => x[1]);

                }
                catch (Exception)
                {
                    return (int)ErrorCode.r_ParamError;
                }
            }

            parsArgs.Remove("-c");
            // -c was removed first because it is optional; a value equal to -r or another option
            // means a flag was followed by a flag instead of its value.
            if (parsArgs.ContainsValue(null) ||
                parsArgs.ContainsValue("") ||
                parsArgs.ContainsValue("-r"))
            {
                return (int)ErrorCode.r_ParamError;
            }

            foreach (string op in options)
            {
                if (parsArgs.ContainsValue(op))
                {
                    return (int)ErrorCode.r_ParamError;
                }
            }

            if (!System.IO.File.Exists(parsArgs["-f"]))
            {
                return (int)ErrorCode.r_NotFindFile;
            }

            var isServerType = args.Contains("-r");

            SendLogFile sendLogFile = null;
            try
            {
                sendLogFile = new SendLogFile(
                    parsArgs["-i"],
                    parsArgs["-a"],
                    parsArgs["-v"],
                    isServerType,
                    parsArgs["-f"]);
            }
            catch (InializeLogException)
            {
                return (int)ErrorCode.r_InializeLogError;
            }
            catch (ParseLogFileException)
            {
                return (int)ErrorCode.r_ParseLogFileError;
            }

            if (addLogDic.Any())
            {
                sendLogFile.AdditionalData(addLogDic);
            }

            try
            {
                // Wait blocks until sending ends, and the AggregateException it throws is caught
                // like any other failure.
                sendLogFile.WriteLogAsync().Wait();
            }
            catch (Exception)
            {
                return (int)ErrorCode.r_WriteLogError;
            }

            return (int)ErrorCode.r_Succsess;
        }
    }
}
