/*
 * Unit tests of the shared models and value objects, with no server involved. They cover unit
 * conversion when a line totals its allocations, entity round trips and line numbering, and which
 * closing actions a terminal offers. They also cover how print options are chosen and the identity
 * rules behind dictionary keys, status checks and JSON reads. Products come from Eggs, whose base
 * unit is UN, with DZ worth 12 of it.
 */
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Common.ValueObjects;

namespace Server.Tests.Common
{
    public class ModelRulesTests
    {
        /// <summary>
        /// Shared by all tests; only their Ids and Codes matter here.
        /// </summary>
        private static readonly UOM Unit = new() { Id = Guid.NewGuid(), Code = "UN" };
        private static readonly UOM Dozen = new() { Id = Guid.NewGuid(), Code = "DZ" };

        /// <summary>
        /// Each call builds a new product with new ids, so no test sees changes made by another.
        /// </summary>
        private static Product Eggs() => new()
        {
            Id = Guid.NewGuid(),
            Name = "Ovos",
            UOM = Unit,
            UOMId = Unit.Id,
            ProductUoms =
            [
                new ProductUom { Id = Guid.NewGuid(), UOM = Unit, UOMId = Unit.Id, ToBaseFactor = 1 },
                new ProductUom { Id = Guid.NewGuid(), UOM = Dozen, UOMId = Dozen.Id, ToBaseFactor = 12 },
            ],
        };

        [Fact]
        public void RecalculateQuantity_sums_allocations_converted_to_the_line_unit()
        {
            var product = Eggs();
            var line = new DocumentLineModel(new DocumentLine { Product = product, UOM = Dozen, UOMId = Dozen.Id });
            line.DocumentLineAllocations.Add(new DocumentLineAllocationModel(new DocumentLineAllocation { Product = product, UOM = Dozen, Quantity = 2 }));
            line.DocumentLineAllocations.Add(new DocumentLineAllocationModel(new DocumentLineAllocation { Product = product, UOM = Unit, Quantity = 6 }));

            // Each allocation is converted to the base unit and then to the line unit: 2 DZ is 24
            // UN, plus 6 UN makes 30, and 30 / 12 gives 2.5 DZ.
            line.RecalculateQuantity();

            Assert.Equal(2.5m, line.Quantity);
        }

        [Fact]
        public void GetEntity_round_trips_lines_and_numbers_new_ones()
        {
            var document = new Document
            {
                Code = "GT 1",
                DocumentLines =
                [
                    new DocumentLine { LineNumber = 3, Product = Eggs(), Quantity = 4 },
                    new DocumentLine { LineNumber = 0, Product = Eggs(), Quantity = 1 },
                ],
            };

            var entity = new DocumentModel(document).GetEntity();

            Assert.Equal("GT 1", entity.Code);
            Assert.Equal([3, 4], entity.DocumentLines.Select(l => l.LineNumber));
            Assert.Equal([4m, 1m], entity.DocumentLines.Select(l => l.Quantity));
        }

        /// <summary>
        /// The columns are type code, status and lock flag, then the expected close, transit and
        /// cancel permissions. A finished or locked document allows nothing, and in these rows only
        /// GT allows transit and only EX allows close.
        /// </summary>
        [Theory]
        [InlineData("GT", DocumentStatus.Open, false, false, true, true)]
        [InlineData("EX", DocumentStatus.Open, false, true, false, true)]
        [InlineData("EX", DocumentStatus.Finished, false, false, false, false)]
        [InlineData("EX", DocumentStatus.Open, true, false, false, false)]
        public void TerminalActions_follow_type_status_and_lock(string typeCode, string statusCode, bool locked, bool close, bool transit, bool cancel)
        {
            var document = new DocumentModel(new Document
            {
                DocumentType = new DocumentType { Code = typeCode },
                DocumentStatus = new DocumentStatus { Code = statusCode },
            }) { IsLocked = locked };
            // A terminal with default settings, so the answers depend on the document alone.
            var actions = new TerminalModel(new Terminal()).TerminalActions;

            Assert.Equal(close, actions.SaveAndClosePermission(document));
            Assert.Equal(transit, actions.SaveAndTransitPermission(document));
            Assert.Equal(cancel, actions.CancelDocumentPermission(document));
        }

        [Fact]
        public void GetDocumentPrintOptions_prefers_the_rule_of_the_terminal_location()
        {
            var location = new Location { Id = Guid.NewGuid() };
            var typeId = Guid.NewGuid();
            var general = new TerminalDocumentTemplateRule { DocumentTypeId = typeId, PrinterTerminalId = Guid.NewGuid(), Printer = "geral", ReportFileId = Guid.NewGuid() };
            // The location rule has no report file, which makes its options invalid even though
            // the general rule has one: the matching rule is taken whole, not merged with the
            // general one.
            var local = new TerminalDocumentTemplateRule { DocumentTypeId = typeId, LocationId = location.Id, PrinterTerminalId = Guid.NewGuid(), Printer = "local", ReportFileId = null };
            var terminal = new TerminalModel(new Terminal { Id = Guid.NewGuid(), LocationId = location.Id, Location = location, TerminalDocumentTemplateRules = [general, local] });

            var options = terminal.GetDocumentPrintOptions(typeId);

            Assert.Equal("local", options.Printer);
            Assert.False(options.IsValid());
            // A document type with no rule at all also yields invalid options rather than an
            // exception.
            Assert.False(terminal.GetDocumentPrintOptions(Guid.NewGuid()).IsValid());
        }

        [Fact]
        public void TerminalModel_is_a_dictionary_key_by_id()
        {
            var id = Guid.NewGuid();
            var byTerminal = new Dictionary<TerminalModel, int> { [new TerminalModel(new Terminal { Id = id })] = 1 };

            // The lookup succeeds despite a different Code, so equality and the hash code follow
            // Id only.
            Assert.True(byTerminal.ContainsKey(new TerminalModel(new Terminal { Id = id, Code = "T2" })));
        }

        [Theory]
        [InlineData(DocumentStatus.Open, true)]
        [InlineData(DocumentStatus.Draft, true)]
        [InlineData(DocumentStatus.InTransit, false)]
        [InlineData(DocumentStatus.Finished, false)]
        public void DocumentStatus_IsSavable_only_while_draft_or_open(string code, bool savable)
        {
            Assert.Equal(savable, new DocumentStatus { Code = code }.IsSavable());
        }

        [Fact]
        public void OperationType_read_back_equals_the_static_instance()
        {
            // A freshly deserialized object still satisfies == with the static instance, so the
            // comparison does not rest on reference identity.
            var read = System.Text.Json.JsonSerializer.Deserialize<OperationType>("{\"Code\":\"incoming\"}");

            Assert.True(read == OperationType.Incoming);
        }
    }
}
