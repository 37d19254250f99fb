using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductionRunModel : ObservableObject
    {
        private readonly Guid? _terminalId;
        private readonly Guid? _eggGraderId;
        private readonly Guid? _productionRunStatusId;
        private readonly ProductionRunStatus? _productionRunStatus;

        public ProductionRunModel()
            : this(new ProductionRun())
        {
        }

        public ProductionRunModel(ProductionRun productionRun)
        {
            Id = productionRun.Id;
            Number = productionRun.Number;
            EggGrader = productionRun.EggGrader;
            _terminalId = productionRun.TerminalId;
            _eggGraderId = productionRun.EggGraderId ?? productionRun.EggGrader?.Id;
            _productionRunStatusId = productionRun.ProductionRunStatusId ?? productionRun.ProductionRunStatus?.Id;
            _productionRunStatus = productionRun.ProductionRunStatus;
            ProductionRunSupplies = productionRun.ProductionRunSupplies is null ? [] : [.. productionRun.ProductionRunSupplies];
            ProductionRunProducts = productionRun.ProductionRunProducts is null ? [] : [.. productionRun.ProductionRunProducts];
        }

        public Guid? Id { get; }

        public int Number { get; }

        public EggGrader? EggGrader { get; }

        public List<ProductionRunSupply> ProductionRunSupplies { get; }

        public List<ProductionRunProduct> ProductionRunProducts { get; }

        /// <summary>The product the run is packing: the one in progress, else the first of the run.</summary>
        public ProductionRunProduct? PackagingProduct =>
            ProductionRunProducts.FirstOrDefault(p => p.ProductionState?.Code == "inProgress")
            ?? ProductionRunProducts.FirstOrDefault();

        public ProductionRun GetEntity()
        {
            return new ProductionRun
            {
                Id = Id,
                Number = Number,
                TerminalId = _terminalId,
                EggGraderId = _eggGraderId,
                EggGrader = EggGrader,
                ProductionRunStatusId = _productionRunStatusId,
                ProductionRunStatus = _productionRunStatus,
                ProductionRunSupplies = [.. ProductionRunSupplies],
                ProductionRunProducts = [.. ProductionRunProducts],
            };
        }
    }
}
