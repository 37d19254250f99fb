using System.Text;
using System.Text.Json;
using Shared.Common.Entities;
using Shared.QR;

namespace Shared.Services
{
    /// <summary>
    /// Reads documents handed over as a multi-part QR series. Encoding: the parts' data joined in part order
    /// is standard Base64 of the UTF-8 JSON of a list of <see cref="Document"/> (System.Text.Json, web
    /// defaults: camelCase names, read case-insensitively).
    /// </summary>
    public class DocumentQRService
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        /// <exception cref="InvalidOperationException">The series is not complete.</exception>
        /// <exception cref="FormatException">The joined data is not Base64.</exception>
        /// <exception cref="JsonException">The decoded text is not a JSON list of documents.</exception>
        public List<Document> DeserializeDocuments(QRCodeSeries series)
        {
            ArgumentNullException.ThrowIfNull(series);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(series.GetData()));
            return JsonSerializer.Deserialize<List<Document>>(json, JsonOptions) ?? [];
        }
    }
}
