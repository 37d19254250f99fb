// Stand-in for the scan terminal's API server: the in-memory data of one running server, loaded from seed.json.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Shared.Common.Entities;

namespace ApiServer
{
    /// <summary>
    /// All data of one server instance. Callers take <see cref="Sync"/> around every read or change and hand out
    /// copies only (<see cref="Copy{T}"/>), never the stored objects.
    /// </summary>
    public partial class ApiStore
    {
        private readonly Dictionary<Type, IList> _sets = [];
        private readonly Dictionary<string, long> _counters = new(StringComparer.OrdinalIgnoreCase);
        private Dictionary<(Type, Guid), object>? _index;

        public ApiStore(string printLogPath)
        {
            PrintLogPath = printLogPath;
        }

        public object Sync { get; } = new();

        public string PrintLogPath { get; }

        /// <summary>Open hub connections by connection id.</summary>
        public ConcurrentDictionary<string, (Guid? TerminalId, Guid SyncId)> Connections { get; } = new();

        public List<T> Set<T>()
        {
            if (!_sets.TryGetValue(typeof(T), out IList? list))
            {
                list = new List<T>();
                _sets[typeof(T)] = list;
            }

            return (List<T>)list;
        }

        /// <summary>The stored root entity (not a copy).</summary>
        public T? Get<T>(Guid? id)
            where T : class
        {
            return id is null ? null : Set<T>().FirstOrDefault(e => EntityGraph.IdOf(e) == id);
        }

        /// <summary>A copy of a stored entity with the navigation paths filled.</summary>
        public T Copy<T>(T stored, IEnumerable<string>? includes)
            where T : class
        {
            T copy = EntityGraph.Clone(stored);
            foreach (string path in includes ?? [])
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    EntityGraph.Include(copy, path.Trim(), Resolve);
                }
            }

            return copy;
        }

        public List<T> CopyAll<T>(IEnumerable<T> stored, IEnumerable<string>? includes)
            where T : class
        {
            string[] paths = includes?.ToArray() ?? [];
            return stored.Select(e => Copy(e, paths)).ToList();
        }

        /// <summary>Adds the entity or replaces the stored one with the same id.</summary>
        public void Put<T>(T entity)
            where T : class
        {
            List<T> set = Set<T>();
            Guid? id = EntityGraph.IdOf(entity);
            int index = set.FindIndex(e => EntityGraph.IdOf(e) == id);
            if (index >= 0)
            {
                set[index] = entity;
            }
            else
            {
                set.Add(entity);
            }

            _index = null;
        }

        /// <summary>The next value of a named counter (lot, sscc, lpn).</summary>
        public long Next(string counter)
        {
            long value = _counters.TryGetValue(counter, out long current) ? current : 1;
            _counters[counter] = value + 1;
            return value;
        }

        /// <summary>A copy of any stored entity, owned ones included (e.g. a product packaging), by type and id.</summary>
        private object? Resolve(Type type, Guid id)
        {
            if (_index is null)
            {
                _index = [];
                foreach (IList set in _sets.Values)
                {
                    foreach (object root in set)
                    {
                        foreach (object entity in EntityGraph.SelfAndOwned(root))
                        {
                            if (EntityGraph.IdOf(entity) is Guid entityId)
                            {
                                _index[(entity.GetType(), entityId)] = entity;
                            }
                        }
                    }
                }
            }

            return _index.TryGetValue((type, id), out object? found) ? EntityGraph.Clone(found) : null;
        }

        /// <summary>
        /// Reads the seed: an object whose keys are entity type names ("Document", "ReportFile", "ProductSupplierCode", ...)
        /// holding lists of flat entities, plus "SeedDate" (all dates move by the days from it to today) and "Counters".
        /// Seeded documents already finished or in transit get their stock movements.
        /// </summary>
        public static ApiStore Load(string seedPath, string printLogPath)
        {
            var store = new ApiStore(printLogPath);
            using JsonDocument seed = JsonDocument.Parse(File.ReadAllText(seedPath));
            int shift = 0;
            Type[] types = [.. typeof(Document).Assembly.GetTypes(), typeof(ProductSupplierCode)];
            foreach (JsonProperty property in seed.RootElement.EnumerateObject())
            {
                if (property.Name == "SeedDate")
                {
                    shift = (DateTime.Today - DateTime.Parse(property.Value.GetString()!, CultureInfo.InvariantCulture).Date).Days;
                    continue;
                }

                if (property.Name == "Counters")
                {
                    foreach (JsonProperty counter in property.Value.EnumerateObject())
                    {
                        store._counters[counter.Name] = counter.Value.GetInt64();
                    }

                    continue;
                }

                Type type = types.FirstOrDefault(t => t.Name == property.Name && t.IsClass
                    && (t.Namespace is "Shared.Common.Entities" or "Reporting.Entities" || t == typeof(ProductSupplierCode)))
                    ?? throw new InvalidDataException($"seed.json: unknown entity type '{property.Name}'.");
                var list = (IList)property.Value.Deserialize(typeof(List<>).MakeGenericType(type), EntityGraph.SeedJson)!;
                if (!store._sets.TryGetValue(type, out IList? set))
                {
                    set = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type))!;
                    store._sets[type] = set;
                }

                foreach (object entity in list)
                {
                    EntityGraph.ShiftDates(entity, shift);
                    set.Add(entity);
                }
            }

            foreach (Document document in store.Set<Document>().OrderBy(d => d.Date).ThenBy(d => d.DateCreated).ToList())
            {
                store.PostDocumentStock(document);
            }

            return store;
        }

        /// <summary>Drops the leases past their expiration date and returns them.</summary>
        public List<DocumentLease> PurgeExpiredLeases()
        {
            List<DocumentLease> expired = Set<DocumentLease>().Where(l => l.ExpirationDate <= DateTime.UtcNow).ToList();
            Set<DocumentLease>().RemoveAll(expired.Contains);
            return expired;
        }

        /// <summary>Appends one line to the print log (a printer is a device: the job is recorded, not printed).</summary>
        public void LogPrintJob(string line)
        {
            string? folder = Path.GetDirectoryName(Path.GetFullPath(PrintLogPath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.AppendAllText(PrintLogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{line}{Environment.NewLine}");
        }
    }
}
