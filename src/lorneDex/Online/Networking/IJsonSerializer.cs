using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace lorneDex.Online.Networking
{
    /// <summary>
    /// A serializer RestSharp can use both ways: for request bodies and as a response handler.
    /// </summary>
    public interface IJsonSerializer : ISerializer, IDeserializer
    {
    }
}
