// Stand-in for the scan terminal's API server: customers, suppliers, products, terminals and their printers.
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Events;
using Shared.Interfaces;
using Shared.Util;

namespace ApiServer
{
    public partial class ApiHub
    {
        public Task<PagedResult<Customer>> Customer_GetPaginatedAsync(int page, int pageSize, string? search, CustomerFilter? filter, string[]? includeProperties)
        {
            return Task.FromResult(Locked(() =>
            {
                HashSet<Guid?> pending = filter?.HasPendingOrders is null ? [] : PendingOrders(DocumentType.ECId).Select(d => d.CustomerId).ToHashSet();
                IEnumerable<Customer> customers = _store.Set<Customer>()
                    .Where(c => (filter?.HasPendingOrders is null || pending.Contains(c.Id) == filter.HasPendingOrders) && Matches(search, c.Code, c.Name))
                    .OrderBy(c => c.Name, StringComparer.CurrentCulture);
                List<Customer> items = Page(customers, page, pageSize, out int total);
                return new PagedResult<Customer> { TotalItems = total, Items = _store.CopyAll(items, includeProperties) };
            }));
        }

        public Task<PagedResult<Supplier>> Supplier_GetPaginatedAsync(int page, int pageSize, string? search, SupplierFilter? filter, string[]? includeProperties)
        {
            return Task.FromResult(Locked(() =>
            {
                HashSet<Guid?> pending = filter?.HasPendingRequests is null ? [] : PendingOrders(DocumentType.RFId).Select(d => d.SupplierId).ToHashSet();
                IEnumerable<Supplier> suppliers = _store.Set<Supplier>()
                    .Where(s => (filter?.ProductTypeIds is null || s.SupplierProductTypes.Any(t => t.ProductTypeId is Guid typeId && filter.ProductTypeIds.Contains(typeId)))
                        && (filter?.HasPendingRequests is null || pending.Contains(s.Id) == filter.HasPendingRequests)
                        && Matches(search, s.Code, s.Name))
                    .OrderBy(s => s.Name, StringComparer.CurrentCulture);
                List<Supplier> items = Page(suppliers, page, pageSize, out int total);
                return new PagedResult<Supplier> { TotalItems = total, Items = _store.CopyAll(items, includeProperties) };
            }));
        }

        public Task<Supplier?> Supplier_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<Supplier>(id) is { } supplier ? _store.Copy(supplier, includes) : null));
        }

        /// <summary>Inserts or updates the supplier with its product types and egg producer sites.</summary>
        public async Task<Guid> Supplier_SaveAsync(Supplier supplier)
        {
            (Guid id, bool created) = Locked(() =>
            {
                Supplier stored = EntityGraph.Clone(supplier);
                EntityGraph.Flatten(stored);
                bool isNew = _store.Get<Supplier>(stored.Id) is null;
                stored.Id ??= Guid.NewGuid();
                foreach (EggProducerSite site in stored.EggProducerSites)
                {
                    site.Id ??= Guid.NewGuid();
                    site.SupplierId = stored.Id;
                }

                foreach (SupplierProductType productType in stored.SupplierProductTypes)
                {
                    productType.Id ??= Guid.NewGuid();
                    productType.SupplierId = stored.Id;
                }

                _store.Put(stored);
                return (stored.Id.Value, isNew);
            });
            await SendEventAsync(Clients.All, new EntitiesChangedEvent<Supplier, Guid> { SyncId = SyncId, Ids = [id], EventType = created ? DbEventType.Created : DbEventType.Updated });
            return id;
        }

        public Task<PagedResult<Product>> Product_GetPaginatedAsync(int page, int pageSize, string? search, ProductFilter? filter, string[]? includeProperties)
        {
            return Task.FromResult(Locked(() =>
            {
                IEnumerable<Product> products = _store.Set<Product>()
                    .Where(p => (filter?.ExcludedIds is null || !filter.ExcludedIds.Contains(p.Id!.Value))
                        && (filter?.ProductTypeIds is null || (p.ProductTypeId is Guid typeId && filter.ProductTypeIds.Contains(typeId)))
                        && (filter?.HasStock is null || _store.HasStock(p.Id!.Value) == filter.HasStock)
                        && Matches(search, p.Code, p.Name, p.Barcode))
                    .OrderBy(p => p.Code, StringComparer.Ordinal);
                List<Product> items = Page(products, page, pageSize, out int total);
                return new PagedResult<Product> { TotalItems = total, Items = _store.CopyAll(items, includeProperties) };
            }));
        }

        public Task<Product?> Product_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<Product>(id) is { } product ? _store.Copy(product, includes) : null));
        }

        /// <summary>The product one of whose packagings has this GTIN (compared as 14 digits).</summary>
        public Task<Product?> Product_FindByPackagingGTINAsync(string gtin)
        {
            return FindProductAsync(p => p.ProductPackagings.Any(pp => SameGtin(pp.GTIN, gtin)));
        }

        public Task<Product?> Product_FindByBarcodeAsync(string barcode)
        {
            return FindProductAsync(p => string.Equals(p.Barcode, barcode?.Trim(), StringComparison.OrdinalIgnoreCase) || SameGtin(p.Barcode, barcode));
        }

        /// <summary>By product code.</summary>
        public Task<Product?> Product_FindByReferenceAsync(string reference)
        {
            return FindProductAsync(p => string.Equals(p.Code, reference?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>By the GTIN the supplier puts on our product (the server's product–supplier codes).</summary>
        public Task<Product?> Product_FindBySupplierGTINAsync(Guid supplierId, string gtin)
        {
            return FindProductAsync(p => _store.Set<ProductSupplierCode>().Any(c => c.SupplierId == supplierId && c.ProductId == p.Id && SameGtin(c.GTIN, gtin)));
        }

        public Task<Product?> Product_FindBySupplierReferenceAsync(Guid supplierId, string reference)
        {
            return FindProductAsync(p => _store.Set<ProductSupplierCode>().Any(c => c.SupplierId == supplierId && c.ProductId == p.Id
                && string.Equals(c.Reference, reference?.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        public Task<Terminal?> Terminal_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<Terminal>(id) is { } terminal ? _store.Copy(terminal, includes) : null));
        }

        /// <summary>Terminals of the type, with their type and location.</summary>
        public Task<List<Terminal>> Terminal_GetByTerminalTypeCodeAsync(string terminalTypeCode)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<Terminal>()
                .Where(t => string.Equals(_store.Get<TerminalType>(t.TerminalTypeId)?.Code, terminalTypeCode, StringComparison.OrdinalIgnoreCase))
                .OrderBy(t => t.Code, StringComparer.Ordinal), ["TerminalType", "Location"])));
        }

        /// <summary>Saves the terminal with its document template rules and label printers.</summary>
        public async Task Terminal_UpdateAsync(Terminal terminal, string? reason)
        {
            Guid id = Locked(() =>
            {
                Terminal stored = EntityGraph.Clone(terminal);
                EntityGraph.Flatten(stored);
                stored.Id ??= Guid.NewGuid();
                foreach (TerminalDocumentTemplateRule rule in stored.TerminalDocumentTemplateRules)
                {
                    rule.Id ??= Guid.NewGuid();
                    rule.TerminalId = stored.Id;
                }

                _store.Put(stored);
                return stored.Id.Value;
            });
            _logger.LogInformation("Terminal {Id} updated: {Reason}", id, reason);
            await SendEventAsync(Clients.All, new EntitiesChangedEvent<Terminal, Guid> { SyncId = SyncId, Ids = [id], EventType = DbEventType.Updated });
            await SendEventAsync(Clients.All, new EntityChangedEvent<Terminal, Guid> { SyncId = SyncId, Id = id, EventType = DbEventType.Updated });
        }

        public Task<List<TerminalPrinter>> TerminalPrinter_GetAllAsync(string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<TerminalPrinter>(), includes)));
        }

        private static bool SameGtin(string? a, string? b)
        {
            return !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b) && a.Trim().PadLeft(14, '0') == b.Trim().PadLeft(14, '0');
        }

        /// <summary>The first matching product with what a document line needs (<see cref="ProductUtil.MinimalIncludes"/>).</summary>
        private Task<Product?> FindProductAsync(Func<Product, bool> predicate)
        {
            return Task.FromResult(Locked(() => _store.Set<Product>().FirstOrDefault(predicate) is { } product ? _store.Copy(product, ProductUtil.MinimalIncludes) : null));
        }

        /// <summary>Confirmed orders of the type with a line not yet fully delivered.</summary>
        private IEnumerable<Document> PendingOrders(Guid documentTypeId)
        {
            List<Document> orders = _store.Set<Document>().Where(d => d.DocumentTypeId == documentTypeId && d.DocumentStatusId == DocumentStatus.ConfirmedId).ToList();
            Dictionary<Guid, decimal> fulfilled = FulfilledQuantities(orders.Select(o => o.Id!.Value).ToList());
            return orders.Where(o => o.DocumentLines.Any(l => l.Quantity - fulfilled.GetValueOrDefault(l.Id ?? Guid.Empty) > 0));
        }
    }
}
