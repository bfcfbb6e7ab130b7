// Stands in for the booking web API server: reading the app's JSON requests (property names in any
// case, each spelling the app sends) and writing replies with the app's own property names.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BookingServer
{
    /// <summary>
    /// One request body or a part of it; every lookup ignores the case of property names and
    /// takes the first of several spellings that is present.
    /// </summary>
    public readonly struct Body
    {
        readonly JsonElement e;

        public Body(JsonElement element)
        {
            e = element;
        }

        public static async Task<Body> Read(HttpRequest request)
        {
            try
            {
                using var doc = await JsonDocument.ParseAsync(request.Body);
                return new Body(doc.RootElement.Clone());
            }
            catch (JsonException)
            {
                return new Body(default);
            }
        }

        public JsonElement Element => e;

        public bool IsArray => e.ValueKind == JsonValueKind.Array;

        public JsonElement? Get(params string[] names)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            foreach (var name in names)
            {
                foreach (var p in e.EnumerateObject())
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind != JsonValueKind.Null)
                    {
                        return p.Value;
                    }
                }
            }
            return null;
        }

        public bool Has(params string[] names) => Get(names) != null;

        public Body this[string name] => new Body(Get(name) ?? default);

        public string Str(params string[] names)
        {
            var v = Get(names);
            return v == null ? null : v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText();
        }

        public int? Int(params string[] names) => decimal.TryParse(Str(names), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? (int)d : null;

        public decimal? Dec(params string[] names) => decimal.TryParse(Str(names), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : null;

        public bool? Bool(params string[] names) => bool.TryParse(Str(names), out var b) ? b : null;

        /// <summary>
        /// The app sends UTC times, with or without a zone designator; both are read as UTC.
        /// </summary>
        public DateTime? Date(params string[] names) => ParseDate(Str(names));

        public static DateTime? ParseDate(string s) =>
            DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;

        public IEnumerable<Body> Items(params string[] names)
        {
            var v = names.Length == 0 ? e : Get(names) ?? default;
            return v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => new Body(x)).ToList() : new List<Body>();
        }

        /// <summary>
        /// A list of strings under one of the names, or, with no name given, under the first
        /// property that holds one (the app posts setting keys under several names).
        /// </summary>
        public List<string> Strs(params string[] names)
        {
            var v = names.Length > 0 ? Get(names) : e.ValueKind == JsonValueKind.Object
                ? e.EnumerateObject().Select(p => (JsonElement?)p.Value).FirstOrDefault(x => x.Value.ValueKind == JsonValueKind.Array) : null;
            return v?.ValueKind == JsonValueKind.Array ? v.Value.EnumerateArray().Select(x => new Body(x).Text).Where(x => x != null).ToList() : null;
        }

        public string Text => e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null ? null : e.GetRawText();

        /// <summary>
        /// The names of an object's properties, for bodies keyed by id.
        /// </summary>
        public IEnumerable<string> Keys => e.ValueKind == JsonValueKind.Object ? e.EnumerateObject().Select(p => p.Name).ToList() : new List<string>();
    }

    public static class Json
    {
        /// <summary>
        /// Replies keep the app's property names; times are UTC written without a zone, as the app
        /// converts them from UTC itself.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new UtcDate() }
        };

        /// <summary>For the seed file, whose names need not match the case of the model's.</summary>
        public static readonly JsonSerializerOptions SeedOptions = new JsonSerializerOptions(Options) { PropertyNameCaseInsensitive = true };

        public static Task Write(HttpContext ctx, object value)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonSerializer.Serialize(value, Options));
        }

        class UtcDate : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
                Body.ParseDate(reader.GetString()) ?? default;

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
