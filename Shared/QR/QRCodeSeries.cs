namespace Shared.QR
{
    /// <summary>
    /// Collects the parts of one multi-part QR series in any order. A part scanned twice replaces the first
    /// copy; a part with another total, or any part after the series was complete, starts a new series.
    /// </summary>
    public class QRCodeSeries
    {
        private readonly SortedDictionary<int, QRCodePart> _parts = [];

        public QRCodeSeries(int maxPartSize)
        {
            if (maxPartSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPartSize));
            }

            MaxPartSize = maxPartSize;
        }

        public int MaxPartSize { get; }

        /// <summary>The part count of the current series; 0 before the first part.</summary>
        public int TotalParts { get; private set; }

        /// <exception cref="ArgumentException">The part's numbers are out of range or its data is longer than <see cref="MaxPartSize"/>.</exception>
        public void AddPart(QRCodePart part)
        {
            ArgumentNullException.ThrowIfNull(part);
            if (part.TotalParts < 1 || part.PartNumber < 1 || part.PartNumber > part.TotalParts)
            {
                throw new ArgumentException($"Parte {part.PartNumber} de {part.TotalParts} inválida", nameof(part));
            }

            if (part.Data.Length > MaxPartSize)
            {
                throw new ArgumentException($"A parte {part.PartNumber} excede o tamanho máximo ({MaxPartSize})", nameof(part));
            }

            if (part.TotalParts != TotalParts || IsComplete())
            {
                _parts.Clear();
                TotalParts = part.TotalParts;
            }

            _parts[part.PartNumber] = part;
        }

        public bool IsComplete() => TotalParts > 0 && _parts.Count == TotalParts;

        /// <summary>The data of all parts joined in part order.</summary>
        /// <exception cref="InvalidOperationException">The series is not complete.</exception>
        public string GetData()
        {
            if (!IsComplete())
            {
                throw new InvalidOperationException($"Faltam partes do QR ({_parts.Count} de {TotalParts})");
            }

            return string.Concat(_parts.Values.Select(p => p.Data));
        }
    }
}
