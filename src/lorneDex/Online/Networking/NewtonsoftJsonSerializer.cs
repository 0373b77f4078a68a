/*
 * Adapts a Newtonsoft.Json serializer to RestSharp's serializer and deserializer interfaces, so
 * request bodies are written and JSON responses are read by Newtonsoft rather than by RestSharp's
 * own code. Every instance skips null-valued properties when writing, because the constructor
 * turns that on for whatever serializer it receives.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.IO;

namespace lorneDex.Online.Networking
{
    public class NewtonsoftJsonSerializer : IJsonSerializer, ISerializer, IDeserializer
    {
        private Newtonsoft.Json.JsonSerializer serializer;
        public NewtonsoftJsonSerializer(Newtonsoft.Json.JsonSerializer serializer)
        {
            this.serializer = serializer;
            // This changes the passed-in serializer object itself, so the caller's instance also
            // drops nulls from then on.
            this.serializer.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
        }

        public string ContentType
        {
            get { return "application/json"; }
            // Assignments are discarded, so the reported content type stays JSON.
            set { }
        }

        public string DateFormat { get; set; }

        public string Namespace { get; set; }

        public string RootElement { get; set; }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public T Deserialize<T>(IRestResponse response)
        {
            var content = response.Content; // Raw content as string

            using (var stringReader = new StringReader(content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        /// <summary>
        /// Each read builds a new instance with its own serializer, so a setting changed on one
        /// does not reach another.
        /// </summary>
        public static NewtonsoftJsonSerializer Default
        {
            get
            {
                return new NewtonsoftJsonSerializer(new Newtonsoft.Json.JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
        }
    }
}
