/*
 * Replacement for the OData client library (lives under stubs/, see README): the calls the app's
 * cloud repository makes. The fluent chain builds the request URL
 *   {base}{Collection}[({key})][/{Function}({parameters})][?$expand=A,B/C]
 * (a Guid key as-is, a string key quoted '...'), sends it with HttpClient (BeforeRequest applied)
 * and reads the JSON answer with Newtonsoft: a collection is {"value":[...]}, a single entity is
 * the object itself (or {"value":...}), a scalar is {"value":x}. A non-success status throws
 * WebRequestException with its Code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public ODataClientSettings()
        {
        }

        public ODataClientSettings(string baseUri)
        {
            BaseUri = baseUri;
        }

        public string BaseUri { get; set; }

        /// <summary>Functions are called by their plain name (this client never qualifies them).</summary>
        public bool UnqualifiedNameCall { get; set; }

        public Action<HttpRequestMessage> BeforeRequest { get; set; }

        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(100);
    }

    public class ODataClient
    {
        private readonly ODataClientSettings _settings;

        public ODataClient(ODataClientSettings settings)
        {
            _settings = settings;
        }

        /// <summary>Without a name the collection is named after the type.</summary>
        public BoundClient<T> For<T>(string collectionName = null) where T : class
        {
            // No $metadata request is made here, so the collection name, or the type's plain name,
            // goes into the URL exactly as given. The library instead loads the service metadata
            // before its first request and matches collection and property names against it.
            return new BoundClient<T>(_settings, collectionName ?? typeof(T).Name);
        }
    }

    public class BoundClient<T> where T : class
    {
        private readonly ODataClientSettings _settings;
        private readonly string _collection;
        private readonly List<string> _expands = new List<string>();
        private string _key;
        private string _function;
        private object _values;

        internal BoundClient(ODataClientSettings settings, string collection)
        {
            _settings = settings;
            _collection = collection;
        }

        /// <summary>
        /// This takes one key value only. The library's Key also accepts several values or a
        /// dictionary for a composite key, and nothing here corresponds to that.
        /// </summary>
        public BoundClient<T> Key(object key)
        {
            _key = FormatValue(key);
            return this;
        }

        public BoundClient<T> Function(string functionName)
        {
            _function = functionName;
            return this;
        }

        /// <summary>Takes a member (e => e.A.B) or several (e => new { e.A, B = e.C.Select(c => c.D) }).</summary>
        public BoundClient<T> Expand(Expression<Func<T, object>> expression)
        {
            var body = StripConvert(expression.Body);
            var members = body is NewExpression newExpression ? newExpression.Arguments : (IEnumerable<Expression>)new[] { body };
            _expands.AddRange(members.Select(ExpandPath));
            return this;
        }

        /// <summary>On a function the values become its parameters; on insert, the entry's body.</summary>
        public BoundClient<T> Set(object values)
        {
            _values = values;
            return this;
        }

        public async Task<IEnumerable<T>> FindEntriesAsync()
        {
            var token = await SendAsync(HttpMethod.Get, null);
            var value = token is JObject obj && obj["value"] != null ? obj["value"] : token;
            return value is JArray array ? array.ToObject<List<T>>() : new List<T>();
        }

        public async Task<T> FindEntryAsync()
        {
            return ToEntry(await SendAsync(HttpMethod.Get, null));
        }

        public async Task<T> ExecuteAsSingleAsync()
        {
            return ToEntry(await SendAsync(HttpMethod.Get, null));
        }

        public async Task<TResult> ExecuteAsScalarAsync<TResult>()
        {
            var token = await SendAsync(HttpMethod.Get, null);
            var value = token is JObject obj && obj["value"] != null ? obj["value"] : token;
            return value == null || value.Type == JTokenType.Null ? default(TResult) : value.ToObject<TResult>();
        }

        public async Task<T> InsertEntryAsync(bool resultRequired = true)
        {
            var body = JsonConvert.SerializeObject(_values, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var token = await SendAsync(HttpMethod.Post, body);
            return resultRequired ? ToEntry(token) : null;
        }

        public Task<string> GetCommandTextAsync()
        {
            return Task.FromResult(CommandText());
        }

        private string CommandText()
        {
            var text = new StringBuilder(_collection);
            if (_key != null)
            {
                text.Append('(').Append(_key).Append(')');
            }
            if (_function != null)
            {
                var parameters = _values == null
                    ? Enumerable.Empty<string>()
                    : _values.GetType().GetProperties().Select(p => p.Name + "=" + FormatValue(p.GetValue(_values)));
                text.Append('/').Append(_function).Append('(').Append(string.Join(",", parameters)).Append(')');
            }
            if (_expands.Count > 0)
            {
                text.Append("?$expand=").Append(string.Join(",", _expands));
            }
            return text.ToString();
        }

        private async Task<JToken> SendAsync(HttpMethod method, string body)
        {
            using (var client = new HttpClient { Timeout = _settings.RequestTimeout })
            using (var request = new HttpRequestMessage(method, new Uri(new Uri(_settings.BaseUri), CommandText())))
            {
                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                }
                _settings.BeforeRequest?.Invoke(request);
                using (var response = await client.SendAsync(request))
                {
                    var content = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new WebRequestException(response.ReasonPhrase, response.StatusCode, content);
                    }
                    return string.IsNullOrWhiteSpace(content) ? null : JToken.Parse(content);
                }
            }
        }

        private static T ToEntry(JToken token)
        {
            if (token is JObject obj && obj["value"] != null)
            {
                token = obj["value"];
            }
            if (token is JArray array)
            {
                token = array.FirstOrDefault();
            }
            return token == null || token.Type == JTokenType.Null ? null : token.ToObject<T>();
        }

        private static string ExpandPath(Expression expression)
        {
            expression = StripConvert(expression);
            if (expression is MemberExpression member)
            {
                return member.Expression is ParameterExpression
                    ? member.Member.Name
                    : ExpandPath(member.Expression) + "/" + member.Member.Name;
            }
            if (expression is MethodCallExpression call && call.Method.Name == "Select")
            {
                var selector = (LambdaExpression)StripConvert(call.Arguments[1]);
                return ExpandPath(call.Arguments[0]) + "/" + ExpandPath(selector.Body);
            }
            throw new NotSupportedException("Cannot expand " + expression);
        }

        private static Expression StripConvert(Expression expression)
        {
            while (expression is UnaryExpression unary)
            {
                expression = unary.Operand;
            }
            return expression;
        }

        /// <summary>
        /// A DateTime or DateTimeOffset is written here in its invariant ToString form, not as the
        /// ISO-style OData date literal the library writes.
        /// </summary>
        private static string FormatValue(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case bool flag:
                    return flag ? "true" : "false";
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
