// Stand-in for the System.Net.Json library: JsonTextParser and JsonCollection, only the members
// WifiSyncManager's demo path calls (Parse, Count, the int indexer, Name). Parsing is handed on
// to Newtonsoft.Json.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    public class JsonTextParser
    {
        /// <summary>
        /// An object or array gives a JsonCollection; any other value a plain JsonObject.
        /// </summary>
        public object Parse(string text)
        {
            return JsonObject.From(null, JToken.Parse(text));
        }
    }

    /// <summary>
    /// One value, with the name it has in its parent object (null inside arrays and at the top).
    /// </summary>
    public class JsonObject
    {
        public string Name { get; }

        protected JsonObject(string name)
        {
            Name = name;
        }

        internal static JsonObject From(string name, JToken token)
        {
            if (token is JContainer)
                return new JsonCollection(name, (JContainer)token);
            return new JsonObject(name);
        }
    }

    /// <summary>
    /// An object (its items are the named members) or an array (its items are the elements).
    /// </summary>
    public class JsonCollection : JsonObject
    {
        JContainer container;

        internal JsonCollection(string name, JContainer container) : base(name)
        {
            this.container = container;
        }

        public int Count
        {
            get { return container.Count; }
        }

        public JsonObject this[int index]
        {
            get
            {
                JToken item = container.Children().ElementAt(index);
                if (item is JProperty)
                    return From(((JProperty)item).Name, ((JProperty)item).Value);
                return From(null, item);
            }
        }
    }
}
