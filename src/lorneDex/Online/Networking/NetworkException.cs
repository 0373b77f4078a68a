using System;

namespace lorneDex.Online.Networking
{
    /// <summary>
    /// An error status from a server, carrying the message the server gave.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {
        }

        /// <summary>
        /// Reads a NetworkErrorClass body: its description, else its error, else the raw content.
        /// </summary>
        public static string jsonToMessage(string content)
        {
            try
            {
                NetworkErrorClass error = Newtonsoft.Json.JsonConvert.DeserializeObject<NetworkErrorClass>(content);
                if (error != null && !String.IsNullOrEmpty(error.description))
                {
                    return error.description;
                }
                if (error != null && !String.IsNullOrEmpty(error.error))
                {
                    return error.error;
                }
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
            return content;
        }
    }
}
