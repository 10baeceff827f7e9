/*
 * Stands in for the Facebook Unity SDK's result types: RawResult is the JSON text of the answer and
 * ResultDictionary the same data as Dictionary<string, object> / List<object> / string / long /
 * double / bool, as the SDK's JSON reader gives them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    class Result : IGraphResult, ILoginResult, IShareResult, IAppInviteResult
    {
        public string Error { get; private set; }
        /// <summary>
        /// Nothing here sets this, so Cancelled is always false, whereas the SDK sets it when the
        /// user backs out of a dialog.
        /// </summary>
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }

        public Result(string raw)
        {
            RawResult = raw;
            ResultDictionary = (Dictionary<string, object>)Plain(JsonDocument.Parse(raw).RootElement);
        }

        public static Result Failed(string error)
        {
            return new Result("{\"error\":" + JsonSerializer.Serialize(error) + "}") { Error = error };
        }

        static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
