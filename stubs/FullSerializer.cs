// Stand-in for FullSerializer, the JSON serializer, which NuGet does not serve: the members that the game calls,
// handing on to Newtonsoft.Json. Public fields are read and written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public class fsData
    {
        internal readonly JToken token;

        internal fsData(JToken token)
        {
            this.token = token;
        }
    }

    public struct fsResult
    {
        public bool Failed { get; internal set; }
    }

    public static class fsJsonParser
    {
        /// <summary>Text that is not JSON fails, with no data.</summary>
        public static fsResult Parse(string input, out fsData data)
        {
            try
            {
                data = new fsData(JToken.Parse(input));
                return new fsResult();
            }
            catch (Exception)
            {
                data = null;
                return new fsResult { Failed = true };
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.token.ToString(Formatting.None);
        }
    }

    public class fsSerializer
    {
        private static readonly JsonSerializer json = new JsonSerializer { ContractResolver = new PublicFields() };

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                instance = data.token.ToObject<T>(json);
                return new fsResult();
            }
            catch (Exception)
            {
                return new fsResult { Failed = true };
            }
        }

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            data = new fsData(JToken.FromObject(instance, json));
            return new fsResult();
        }
    }

    internal class PublicFields : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }
    }
}
