using System.Text.Json;
using System.Text.Json.Serialization;

namespace Shared.Client.Network
{
    /// <summary>JSON settings shared by both ends of the hub.</summary>
    public static class HubJson
    {
        /// <summary>Options for event payloads (web defaults plus <see cref="Configure"/>).</summary>
        public static JsonSerializerOptions Options { get; } = Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));

        /// <summary>Entities point back at their parents, so cycles are cut instead of failing.</summary>
        public static JsonSerializerOptions Configure(JsonSerializerOptions options)
        {
            options.ReferenceHandler = ReferenceHandler.IgnoreCycles;
            return options;
        }
    }
}
