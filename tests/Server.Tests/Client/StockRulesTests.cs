/*
 * Checks production supply and SSCC creation through the real client services, over a live
 * connection to the test API server that every test in the class shares. Each test reads the state
 * it compares against instead of assuming seed values.
 */
using Server.Tests.Harness;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Services;
using Shared.Common.ValueObjects;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Tests.Client
{
    /// <summary>Rules that production and packing rest on, through the real services against the API server stand-in.</summary>
    public class StockRulesTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Seed ids of a production run and a pallet in the server's data.
        /// </summary>
        private static readonly Guid Run101 = new("9a000000-0000-4000-8000-000000000001");
        private static readonly Guid Pallet7 = new("40000000-0000-4000-8000-000000000007");
        private readonly ApiServerFixture _server;

        public StockRulesTests(ApiServerFixture server) => _server = server;

        [Fact]
        public async Task A_replenished_pallet_joins_the_end_of_its_supply_queue()
        {
            using var context = new ClientContext(_server);
            await context.ConnectAsync(null);
            var runs = context.Get<IProductionRunService>();
            var replenishments = context.Get<ProductionReplenishmentService>();
            // The run is read again with its includes before each calculation, so the second
            // result reflects the saved replenishment rather than an earlier model.
            var before = await replenishments.CalculateReplenishmentsAsync(new ProductionRunModel((await runs.FindByIdAsync(Run101, ProductionRunUtil.Includes))!));
            var pallet = Assert.Single(await context.Get<IInventoryService>().GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = Pallet7 }, true, true));

            // The whole pallet quantity is added, so the supply's stock must grow by exactly that
            // amount.
            await runs.AddReplenishmentAsync(Run101, StockLevelReference.FromStockLevel(pallet), pallet.Quantity);
            var after = await replenishments.CalculateReplenishmentsAsync(new ProductionRunModel((await runs.FindByIdAsync(Run101, ProductionRunUtil.Includes))!));

            var supply = after.First(r => r.Lines.Any(l => l.StockLevel?.HandlingUnit?.Id == Pallet7));
            // [^1] is the last line: a replenished pallet is queued after the stock already
            // supplying the run.
            Assert.Equal(Pallet7, supply.Lines[^1].StockLevel!.HandlingUnit!.Id);
            Assert.Equal(before.First(r => r.Name == supply.Name).Stock + pallet.Quantity, supply.Stock);
        }

        [Fact]
        public async Task New_sscc_comes_from_the_company_prefix_and_counter_with_its_check_digit()
        {
            using var context = new ClientContext(_server);
            await context.ConnectAsync(null);
            var company = await context.Get<ICompanyService>().GetAsync();

            // Two calls in a row must give different codes, which shows the counter advances on
            // each creation.
            var first = await OfflineShipmentUtil.TryCreateSsccCodeAsync(company, context.Get<ISequenceCounterService>());
            var second = await OfflineShipmentUtil.TryCreateSsccCodeAsync(company, context.Get<ISequenceCounterService>());

            Assert.True(first.Ok);
            // An SSCC has 18 digits: eight fixed leading digits, then ten more, the last of which
            // is the check digit.
            Assert.Matches("^05601234[0-9]{10}$", first.Value);
            Assert.True(Gs1Util.HasValidCheckDigit(first.Value));
            Assert.NotEqual(first.Value, second.Value);
            // The expected 8 follows the GS1 mod-10 rule: weighting the digits 3, 1, 3, … from the
            // right gives a sum of 132, and 10 minus 2 is 8.
            Assert.Equal(8, Gs1Util.CalculateCheckDigit("10614141234567890"));
            // A company with nothing set cannot produce a code, and the call reports this through
            // Ok instead of throwing.
            Assert.False((await OfflineShipmentUtil.TryCreateSsccCodeAsync(new Company(), context.Get<ISequenceCounterService>())).Ok);
        }
    }
}
