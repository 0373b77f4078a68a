/*
 * Reads the native API's last error codes and message, and decides whether they count as an error.
 */
using System;

using System.Text;

using lorneDex;

namespace TSAPIDatabase
{
    public static class TSError
    {
        public static bool CheckError(bool excludeNotFound = true)
        {
            Tuple<int, int, String> results = GetErrorCodes();

            // Any nonzero code is logged, including the pair that the check below then ignores.
            bool error = (results.Item1 != 0 || results.Item2 != 0);
            if(error)
            {
                DebugClass.WriteLogEntry("Error: " + results.Item1 + ":" + results.Item2 + ":" + results.Item3);
            }

            if(excludeNotFound)
            {
                error = error && !(results.Item1 == 3 && results.Item2 == 2); // error 2 is "not found"
            }

            return error;
        }

        public static Tuple<int, int, String> GetErrorCodes()
        {
            short iError = 0;
            String errorMessage = null;
            // DB_ErrCode returns the first code and fills iError with the second, and the tuple
            // keeps that order.
            short beginningResult = TSDBAP32Wrapper.DB_ErrCode(ref iError);

            byte[] errMsg = new byte[1000];


            bool result = TSDBAP32Wrapper.DB_ErrMsg(errMsg, 1000);
            // The message stays null when DB_ErrMsg reports failure.
            if (result)
            {
                errorMessage = Encoding.Default.GetString(errMsg).TrimEnd('\0');
            }

            // return both values
            return Tuple.Create<int, int, String>(beginningResult, iError, errorMessage);
        }
    }
}
