/*
 * Checks how BarcodeProcessor classifies scanned codes while running in a ClientContext connected
 * to the shared ApiServerFixture. Each test calls ProcessorAsync, which opens a new context,
 * registers a GS1 encoder double, connects and initializes the processor. The double answers from
 * a fixed field dictionary and never reads the scanned text. xUnit creates a new instance of the
 * class for each test and disposes it afterwards, so each test's contexts are disposed at its end.
 */
using Microsoft.Extensions.DependencyInjection;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Util;
using Server.Tests.Harness;

namespace Server.Tests.Client
{
    /// <summary>Barcode classification through the real services against the API server stand-in; only the GS1 JS module is a double.</summary>
    public sealed class BarcodeProcessorTests : IClassFixture<ApiServerFixture>, IDisposable
    {
        private static readonly Guid OVM12 = new("9d000000-0000-4000-8000-000000000001");
        private static readonly Guid OVM12Case = new("9d0b0000-0000-4000-8000-000000000002");
        private static readonly Guid OVL6 = new("9d000000-0000-4000-8000-000000000002");
        private static readonly Guid OVCRU = new("9d000000-0000-4000-8000-000000000004");
        private static readonly Guid SupplierF001 = new("5e000000-0000-4000-8000-000000000001");
        private readonly ApiServerFixture _server;
        private readonly List<ClientContext> _contexts = [];

        public BarcodeProcessorTests(ApiServerFixture server) => _server = server;

        public void Dispose() => _contexts.ForEach(c => c.Dispose());

        /// <summary>
        /// When no fields are given, the double gets an empty dictionary. Its TrySetDataStr and
        /// TrySetAiDataStr then return false and TryParseDataStr returns nothing, so only a test
        /// that passes fields gets GS1 parse results.
        /// </summary>
        private async Task<BarcodeProcessor> ProcessorAsync(Dictionary<string, string>? gs1Fields = null)
        {
            var context = new ClientContext(_server);
            _contexts.Add(context);
            context.Services.AddSingleton<IGS1Encoder>(new Gs1EncoderDouble(gs1Fields ?? []));
            await context.ConnectAsync(null);
            var processor = context.Get<BarcodeProcessor>();
            await processor.InitializeAsync();
            return processor;
        }

        [Fact]
        public async Task Sscc_of_a_known_pallet_is_its_handling_unit_and_an_unknown_one_is_reported_as_gs1()
        {
            var processor = await ProcessorAsync();

            var known = await processor.ProcessOutgoing("056012340000000016");
            // The assertions expect this SSCC to match no handling unit. The double holds no
            // fields in this test, so the Sscc checked below cannot come from its parse results.
            var unknownSscc = Gs1Util.CreateSscc(Gs1Util.SsccExtensionDigit, "5601234", 99999);
            var unknown = await processor.ProcessOutgoing("00" + unknownSscc);

            Assert.Equal(BarcodeType.HandlingUnit, known.BarcodeType);
            Assert.Equal(new Guid("40000000-0000-4000-8000-000000000001"), known.HandlingUnitId);
            Assert.Equal(BarcodeType.Gs1, unknown.BarcodeType);
            Assert.Equal(unknownSscc, unknown.Gs1Data?.Sscc);
            Assert.Null(unknown.HandlingUnitId);
        }

        [Fact]
        public async Task Gs1_label_gives_product_packaging_lot_count_and_date()
        {
            // The keys are GS1 application identifiers, and the double returns these values
            // whatever text is scanned. The asserts expect the values under 10 and 37 back
            // unchanged and the YYMMDD value under 15 as the best-before date.
            var processor = await ProcessorAsync(new() { ["01"] = "15601234000129", ["10"] = "L000101", ["15"] = "261231", ["37"] = "12" });

            var result = await processor.ProcessOutgoing("]C10115601234000129\u001d10L000101\u001d15261231\u001d3712");

            Assert.Equal(BarcodeType.Gs1, result.BarcodeType);
            Assert.Equal(OVM12, result.ProductId);
            Assert.Equal(OVM12Case, result.ProductPackagingId);
            Assert.Equal("L000101", result.Gs1Data!.BatchOrLot);
            Assert.Equal(12, result.Gs1Data.TradeItemCount);
            Assert.Equal(new DateTime(2026, 12, 31), result.Gs1Data.BestBeforeDate);
        }

        /// <summary>
        /// The box QR text has three parts separated by pipes: the second part is expected back as
        /// the lot code and the third, read as YYMMDD, as the best-before date. None of these codes
        /// gets GS1 parse results from the double.
        /// </summary>
        [Theory]
        [InlineData("5601234000122|L000102|270115", BarcodeType.DraralixBoxQr)]
        [InlineData("OVL6", BarcodeType.Product)]
        [InlineData("NO-SUCH-CODE", BarcodeType.Unknown)]
        public async Task Box_qr_and_product_codes_are_matched_to_products(string code, BarcodeType expected)
        {
            var processor = await ProcessorAsync();

            var result = await processor.ProcessOutgoing(code);

            Assert.Equal(expected, result.BarcodeType);
            if (expected == BarcodeType.DraralixBoxQr)
            {
                Assert.Equal(OVM12, result.ProductId);
                Assert.Equal("L000102", result.DraralixBoxQrData!.LotCode);
                Assert.Equal(new DateTime(2027, 1, 15), result.DraralixBoxQrData.BestBeforeDate);
            }
            else if (expected == BarcodeType.Product)
            {
                Assert.Equal(OVL6, result.ProductId);
            }
            else
            {
                Assert.Null(result.ProductId);
            }
        }

        [Fact]
        public async Task Incoming_code_is_matched_to_the_suppliers_reference_and_never_to_a_pallet()
        {
            var processor = await ProcessorAsync();

            // Both calls use the same supplier. The reference resolves to a product, while the
            // pallet code that ProcessOutgoing resolves to a handling unit in the first test gets
            // none here.
            var reference = await processor.ProcessIncoming("OUT-CRU-M", SupplierF001);
            var pallet = await processor.ProcessIncoming("056012340000000016", SupplierF001);

            Assert.Equal(OVCRU, reference.ProductId);
            Assert.Null(pallet.HandlingUnitId);
        }

        /// <summary>
        /// Setup and setter calls do nothing, and the TrySet calls succeed only when fields were
        /// given.
        /// </summary>
        private sealed class Gs1EncoderDouble(Dictionary<string, string> fields) : IGS1Encoder
        {
            public Task Init() => Task.CompletedTask;
            public Task SetValidationEnabled(int validation, bool enabled) => Task.CompletedTask;
            public Task SetDataStr(string dataStr) => Task.CompletedTask;
            public Task SetAiDataStr(string aiDataStr) => Task.CompletedTask;
            public Task<bool> TrySetDataStr(string dataStr) => Task.FromResult(fields.Count > 0);
            public Task<bool> TrySetAiDataStr(string dataStr) => Task.FromResult(fields.Count > 0);
            public Task<string[]> GetHRI() => Task.FromResult(fields.Select(f => $"({f.Key}) {f.Value}").ToArray());
            /// <summary>
            /// A new dictionary is returned on each call, so a caller that changes it leaves the
            /// fields for later calls as they were.
            /// </summary>
            public Task<Dictionary<string, string>> TryParseDataStr(string str) => Task.FromResult(new Dictionary<string, string>(fields));
        }
    }
}
