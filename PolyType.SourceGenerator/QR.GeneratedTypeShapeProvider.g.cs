using PolyType.Abstractions;

namespace PolyType.SourceGenerator
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PolyType.SourceGenerator.PolyTypeGenerator", "1.2.1+ac6dc95871")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    internal sealed partial class TypeShapeProvider_QR : global::PolyType.SourceGenModel.SourceGenTypeShapeProvider
    {
        private const global::System.Reflection.BindingFlags __BindingFlags_Instance_All = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic;
        private const global::System.Reflection.BindingFlags __BindingFlags_All = __BindingFlags_Instance_All | global::System.Reflection.BindingFlags.Static;

        private ITypeShape<global::Shared.Common.Entities.EggGraderProduct>? __EggGraderProduct;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunStatus>? __ProductionRunStatus;
        private ITypeShape<global::Shared.Common.Entities.BOMLine>? __BOMLine;
        private ITypeShape<global::Shared.Common.Enums.InfeedTypeCode>? __InfeedTypeCode;
        private ITypeShape<global::Shared.Common.Enums.EggProducerTypeCode>? __EggProducerTypeCode;
        private ITypeShape<global::Shared.Common.Entities.ProductionRun>? __ProductionRun;
        private ITypeShape<global::Shared.Common.Entities.DocumentType>? __DocumentType;
        private ITypeShape<global::Shared.Common.Entities.Country>? __Country;
        private const ulong __RequiredMembersMask_Country = 0b1111UL;
        private ITypeShape<global::Shared.Common.Enums.BatchConfirmationPolicy>? __BatchConfirmationPolicy;
        private ITypeShape<global::Shared.Common.Entities.TerminalScreen>? __TerminalScreen;
        private ITypeShape<global::Shared.Common.Entities.ProductSupplier>? __ProductSupplier;
        private ITypeShape<global::Shared.Common.Entities.ProductHandlingUnitTypeMapping>? __ProductHandlingUnitTypeMapping;
        private ITypeShape<global::Shared.Common.Entities.LotType>? __LotType;
        private ITypeShape<global::Shared.Common.Entities.EggSize>? __EggSize;
        private ITypeShape<global::Shared.Common.Entities.EggGraderLayingHouse>? __EggGraderLayingHouse;
        private ITypeShape<global::Shared.Common.Entities.Driver>? __Driver;
        private ITypeShape<global::Shared.Common.Enums.CustomerAddressTypeCode>? __CustomerAddressTypeCode;
        private ITypeShape<global::Shared.Common.Entities.DocumentLine>? __DocumentLine;
        private ITypeShape<global::Shared.Common.Entities.HandlingUnit>? __HandlingUnit;
        private ITypeShape<global::System.String>? __String;
        private ITypeShape<global::System.Double>? __Double;
        private ITypeShape<global::Shared.Common.Entities.EggProducerSite>? __EggProducerSite;
        private ITypeShape<global::Shared.Common.Enums.DocumentLineType>? __DocumentLineType;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunSupplyStatus>? __ProductionRunSupplyStatus;
        private const ulong __RequiredMembersMask_ProductionRunSupplyStatus = 0b111UL;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunSupplyBatch>? __ProductionRunSupplyBatch;
        private ITypeShape<global::Shared.Common.Entities.Employee>? __Employee;
        private ITypeShape<global::Shared.Common.ValueObjects.OperationType>? __OperationType;
        private ITypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme>? __HandlingUnitIdentifierScheme;
        private ITypeShape<global::Data.Entities.Enums.StockMovementType>? __StockMovementType;
        private ITypeShape<global::Shared.Common.ValueObjects.CarrierType>? __CarrierType;
        private ITypeShape<global::Shared.Common.Entities.TradeLot>? __TradeLot;
        private ITypeShape<global::Shared.Common.Entities.SupplierProductType>? __SupplierProductType;
        private ITypeShape<global::Shared.Common.Entities.Document>? __Document;
        private ITypeShape<global::Shared.Common.Entities.ProductUom>? __ProductUom;
        private ITypeShape<global::Shared.Common.Entities.TerminalPrinter>? __TerminalPrinter;
        private ITypeShape<global::Shared.Common.Entities.DocumentStatusChange>? __DocumentStatusChange;
        private ITypeShape<global::System.Int64>? __Int64;
        private ITypeShape<global::Shared.Common.Entities.PackSpec>? __PackSpec;
        private ITypeShape<global::Shared.Common.Entities.LocationType>? __LocationType;
        private ITypeShape<global::Shared.Common.Entities.Location>? __Location;
        private ITypeShape<global::Shared.Common.Entities.ProductEggSizeMapping>? __ProductEggSizeMapping;
        private ITypeShape<global::Shared.Common.Entities.DocumentLineAllocation>? __DocumentLineAllocation;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunSupply>? __ProductionRunSupply;
        private ITypeShape<global::Shared.Common.Entities.Product>? __Product;
        private ITypeShape<global::Shared.Common.Entities.Customer>? __Customer;
        private ITypeShape<global::Shared.Common.Entities.UOMCategory>? __UOMCategory;
        private ITypeShape<global::System.Boolean>? __Boolean;
        private ITypeShape<global::System.DateTime>? __DateTime;
        private ITypeShape<global::Shared.Common.Entities.PackagingMaterialAllocation>? __PackagingMaterialAllocation;
        private ITypeShape<global::Shared.Common.Entities.Supplier>? __Supplier;
        private ITypeShape<global::Shared.Common.Entities.TerminalDocumentTemplateRule>? __TerminalDocumentTemplateRule;
        private ITypeShape<global::Shared.Common.Entities.EggGraderEquipmentConsumable>? __EggGraderEquipmentConsumable;
        private ITypeShape<global::Shared.Common.Entities.DocumentProductionBatch>? __DocumentProductionBatch;
        private ITypeShape<global::Shared.Common.Entities.Lot>? __Lot;
        private ITypeShape<global::Shared.Common.Entities.DocumentTypeDocumentStatusMapping>? __DocumentTypeDocumentStatusMapping;
        private ITypeShape<global::Shared.Common.Enums.PropertyRequirement>? __PropertyRequirement;
        private ITypeShape<global::Shared.Common.Entities.HandlingUnitProduct>? __HandlingUnitProduct;
        private ITypeShape<global::Shared.Common.Entities.ProductionState>? __ProductionState;
        private const ulong __RequiredMembersMask_ProductionState = 0b111UL;
        private ITypeShape<global::Shared.Common.Entities.PackSpecOperationType>? __PackSpecOperationType;
        private ITypeShape<global::Shared.Common.Entities.ProductPackagingLine>? __ProductPackagingLine;
        private ITypeShape<global::Shared.Common.Entities.ProductionBatch>? __ProductionBatch;
        private ITypeShape<global::Shared.Common.Entities.StockTrackingType>? __StockTrackingType;
        private ITypeShape<global::Shared.Common.Entities.EggGrader>? __EggGrader;
        private ITypeShape<global::System.Guid>? __Guid;
        private ITypeShape<global::Shared.Common.Entities.PackSpecLevel>? __PackSpecLevel;
        private ITypeShape<global::Shared.Common.Entities.ProductType>? __ProductType;
        private ITypeShape<global::Shared.Common.Entities.PackSpecWarehouse>? __PackSpecWarehouse;
        private ITypeShape<global::System.Int32>? __Int32;
        private ITypeShape<global::Shared.Common.Entities.EggProductionSystem>? __EggProductionSystem;
        private ITypeShape<global::Shared.Common.Entities.PackSpecProduct>? __PackSpecProduct;
        private ITypeShape<global::Shared.Common.Entities.CustomerAddress>? __CustomerAddress;
        private ITypeShape<global::Shared.Common.Entities.EggGraderType>? __EggGraderType;
        private ITypeShape<global::Shared.Common.Entities.EggGrade>? __EggGrade;
        private ITypeShape<global::Shared.Common.Entities.Vehicle>? __Vehicle;
        private ITypeShape<global::Shared.Common.Entities.User>? __User;
        private ITypeShape<global::Shared.Common.Entities.DocumentStatus>? __DocumentStatus;
        private ITypeShape<global::Shared.Common.Entities.BOM>? __BOM;
        private ITypeShape<global::Shared.Common.Entities.TerminalTemplateScreen>? __TerminalTemplateScreen;
        private ITypeShape<global::Shared.Common.Entities.Carrier>? __Carrier;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunProduct>? __ProductionRunProduct;
        private ITypeShape<global::Shared.Common.Entities.ProductPackaging>? __ProductPackaging;
        private ITypeShape<global::Shared.Common.ValueObjects.EggProducerType>? __EggProducerType;
        private ITypeShape<global::Shared.Common.Entities.EggGraderProductMapping>? __EggGraderProductMapping;
        private ITypeShape<global::Shared.Common.Entities.TerminalType>? __TerminalType;
        private ITypeShape<global::Shared.Common.Entities.PackagingMaterialType>? __PackagingMaterialType;
        private ITypeShape<global::Shared.Common.Enums.CarrierTypeCode>? __CarrierTypeCode;
        private ITypeShape<global::Shared.Common.Entities.Terminal>? __Terminal;
        private ITypeShape<global::Shared.Common.Enums.OperationTypeCode>? __OperationTypeCode;
        private ITypeShape<global::Shared.Common.Entities.UOM>? __UOM;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunBox>? __ProductionRunBox;
        private ITypeShape<global::Shared.Common.Entities.Series>? __Series;
        private ITypeShape<global::System.Decimal>? __Decimal;
        private ITypeShape<global::Shared.Common.Entities.EggGraderEquipment>? __EggGraderEquipment;
        private ITypeShape<global::Shared.Common.Entities.HandlingUnitType>? __HandlingUnitType;
        private ITypeShape<global::System.UInt64>? __UInt64;
        private ITypeShape<global::Shared.Common.Enums.PackSpecMaterialType>? __PackSpecMaterialType;
        private ITypeShape<global::Shared.Common.Entities.TerminalTemplate>? __TerminalTemplate;
        private ITypeShape<global::Data.Entities.Enums.UomType>? __UomType;
        private ITypeShape<global::Shared.Common.Entities.ProductionRunProductBatch>? __ProductionRunProductBatch;
        private ITypeShape<global::Shared.Common.Entities.EggDefect>? __EggDefect;
        private ITypeShape<global::Shared.Common.Entities.PackSpecMaterial>? __PackSpecMaterial;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggGraderProduct>>? __List_EggGraderProduct;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.BOMLine>>? __List_BOMLine;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductSupplier>>? __List_ProductSupplier;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductHandlingUnitTypeMapping>>? __List_ProductHandlingUnitTypeMapping;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggGraderLayingHouse>>? __List_EggGraderLayingHouse;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.DocumentLine>>? __List_DocumentLine;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggProducerSite>>? __List_EggProducerSite;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionRunSupplyBatch>>? __List_ProductionRunSupplyBatch;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.SupplierProductType>>? __List_SupplierProductType;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.Document>>? __List_Document;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductUom>>? __List_ProductUom;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.TerminalPrinter>>? __List_TerminalPrinter;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.DocumentStatusChange>>? __List_DocumentStatusChange;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.Location>>? __List_Location;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductEggSizeMapping>>? __List_ProductEggSizeMapping;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.DocumentLineAllocation>>? __List_DocumentLineAllocation;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionRunSupply>>? __List_ProductionRunSupply;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.Product>>? __List_Product;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackagingMaterialAllocation>>? __List_PackagingMaterialAllocation;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.TerminalDocumentTemplateRule>>? __List_TerminalDocumentTemplateRule;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggGraderEquipmentConsumable>>? __List_EggGraderEquipmentConsumable;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.DocumentProductionBatch>>? __List_DocumentProductionBatch;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.DocumentTypeDocumentStatusMapping>>? __List_DocumentTypeDocumentStatusMapping;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.HandlingUnitProduct>>? __List_HandlingUnitProduct;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackSpecOperationType>>? __List_PackSpecOperationType;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductPackagingLine>>? __List_ProductPackagingLine;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionBatch>>? __List_ProductionBatch;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackSpecLevel>>? __List_PackSpecLevel;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackSpecWarehouse>>? __List_PackSpecWarehouse;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackSpecProduct>>? __List_PackSpecProduct;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.CustomerAddress>>? __List_CustomerAddress;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.BOM>>? __List_BOM;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.TerminalTemplateScreen>>? __List_TerminalTemplateScreen;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionRunProduct>>? __List_ProductionRunProduct;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductPackaging>>? __List_ProductPackaging;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggGraderProductMapping>>? __List_EggGraderProductMapping;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.Terminal>>? __List_Terminal;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.UOM>>? __List_UOM;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionRunBox>>? __List_ProductionRunBox;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.EggGraderEquipment>>? __List_EggGraderEquipment;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.ProductionRunProductBatch>>? __List_ProductionRunProductBatch;
        private ITypeShape<global::System.Collections.Generic.List<global::Shared.Common.Entities.PackSpecMaterial>>? __List_PackSpecMaterial;
        private ITypeShape<global::System.Nullable<global::Shared.Common.Enums.InfeedTypeCode>>? __Nullable_InfeedTypeCode;
        private ITypeShape<global::System.Nullable<global::Shared.Common.Enums.BatchConfirmationPolicy>>? __Nullable_BatchConfirmationPolicy;
        private ITypeShape<global::System.Nullable<global::Data.Entities.Enums.StockMovementType>>? __Nullable_StockMovementType;
        private ITypeShape<global::System.Nullable<global::System.Int64>>? __Nullable_Int64;
        private ITypeShape<global::System.Nullable<global::System.DateTime>>? __Nullable_DateTime;
        private ITypeShape<global::System.Nullable<global::System.Guid>>? __Nullable_Guid;
        private ITypeShape<global::System.Nullable<global::System.Int32>>? __Nullable_Int32;
        private ITypeShape<global::System.Nullable<global::System.Decimal>>? __Nullable_Decimal;

        private TypeShapeProvider_QR()
        {
        }

        private T __Init_Singleton<T>(ref T? field, T value) where T : class
        {
            T? result = global::System.Threading.Interlocked.CompareExchange(ref field, value, null);
            result ??= value;
            return result;
        }

        public override ITypeShape? GetTypeShape(global::System.Type type)
        {
            switch (type?.ToString())
            {
                case "Shared.Common.Entities.EggGraderProduct":
                    return __GetShape_EggGraderProduct(type);
                case "Shared.Common.Entities.ProductionRunStatus":
                    return __GetShape_ProductionRunStatus(type);
                case "Shared.Common.Entities.BOMLine":
                    return __GetShape_BOMLine(type);
                case "Shared.Common.Enums.InfeedTypeCode":
                    return __GetShape_InfeedTypeCode(type);
                case "Shared.Common.Enums.EggProducerTypeCode":
                    return __GetShape_EggProducerTypeCode(type);
                case "Shared.Common.Entities.ProductionRun":
                    return __GetShape_ProductionRun(type);
                case "Shared.Common.Entities.DocumentType":
                    return __GetShape_DocumentType(type);
                case "Shared.Common.Entities.Country":
                    return __GetShape_Country(type);
                case "Shared.Common.Enums.BatchConfirmationPolicy":
                    return __GetShape_BatchConfirmationPolicy(type);
                case "Shared.Common.Entities.TerminalScreen":
                    return __GetShape_TerminalScreen(type);
                case "Shared.Common.Entities.ProductSupplier":
                    return __GetShape_ProductSupplier(type);
                case "Shared.Common.Entities.ProductHandlingUnitTypeMapping":
                    return __GetShape_ProductHandlingUnitTypeMapping(type);
                case "Shared.Common.Entities.LotType":
                    return __GetShape_LotType(type);
                case "Shared.Common.Entities.EggSize":
                    return __GetShape_EggSize(type);
                case "Shared.Common.Entities.EggGraderLayingHouse":
                    return __GetShape_EggGraderLayingHouse(type);
                case "Shared.Common.Entities.Driver":
                    return __GetShape_Driver(type);
                case "Shared.Common.Enums.CustomerAddressTypeCode":
                    return __GetShape_CustomerAddressTypeCode(type);
                case "Shared.Common.Entities.DocumentLine":
                    return __GetShape_DocumentLine(type);
                case "Shared.Common.Entities.HandlingUnit":
                    return __GetShape_HandlingUnit(type);
                case "System.String":
                    return __GetShape_String(type);
                case "System.Double":
                    return __GetShape_Double(type);
                case "Shared.Common.Entities.EggProducerSite":
                    return __GetShape_EggProducerSite(type);
                case "Shared.Common.Enums.DocumentLineType":
                    return __GetShape_DocumentLineType(type);
                case "Shared.Common.Entities.ProductionRunSupplyStatus":
                    return __GetShape_ProductionRunSupplyStatus(type);
                case "Shared.Common.Entities.ProductionRunSupplyBatch":
                    return __GetShape_ProductionRunSupplyBatch(type);
                case "Shared.Common.Entities.Employee":
                    return __GetShape_Employee(type);
                case "Shared.Common.ValueObjects.OperationType":
                    return __GetShape_OperationType(type);
                case "Shared.Common.Enums.HandlingUnitIdentifierScheme":
                    return __GetShape_HandlingUnitIdentifierScheme(type);
                case "Data.Entities.Enums.StockMovementType":
                    return __GetShape_StockMovementType(type);
                case "Shared.Common.ValueObjects.CarrierType":
                    return __GetShape_CarrierType(type);
                case "Shared.Common.Entities.TradeLot":
                    return __GetShape_TradeLot(type);
                case "Shared.Common.Entities.SupplierProductType":
                    return __GetShape_SupplierProductType(type);
                case "Shared.Common.Entities.Document":
                    return __GetShape_Document(type);
                case "Shared.Common.Entities.ProductUom":
                    return __GetShape_ProductUom(type);
                case "Shared.Common.Entities.TerminalPrinter":
                    return __GetShape_TerminalPrinter(type);
                case "Shared.Common.Entities.DocumentStatusChange":
                    return __GetShape_DocumentStatusChange(type);
                case "System.Int64":
                    return __GetShape_Int64(type);
                case "Shared.Common.Entities.PackSpec":
                    return __GetShape_PackSpec(type);
                case "Shared.Common.Entities.LocationType":
                    return __GetShape_LocationType(type);
                case "Shared.Common.Entities.Location":
                    return __GetShape_Location(type);
                case "Shared.Common.Entities.ProductEggSizeMapping":
                    return __GetShape_ProductEggSizeMapping(type);
                case "Shared.Common.Entities.DocumentLineAllocation":
                    return __GetShape_DocumentLineAllocation(type);
                case "Shared.Common.Entities.ProductionRunSupply":
                    return __GetShape_ProductionRunSupply(type);
                case "Shared.Common.Entities.Product":
                    return __GetShape_Product(type);
                case "Shared.Common.Entities.Customer":
                    return __GetShape_Customer(type);
                case "Shared.Common.Entities.UOMCategory":
                    return __GetShape_UOMCategory(type);
                case "System.Boolean":
                    return __GetShape_Boolean(type);
                case "System.DateTime":
                    return __GetShape_DateTime(type);
                case "Shared.Common.Entities.PackagingMaterialAllocation":
                    return __GetShape_PackagingMaterialAllocation(type);
                case "Shared.Common.Entities.Supplier":
                    return __GetShape_Supplier(type);
                case "Shared.Common.Entities.TerminalDocumentTemplateRule":
                    return __GetShape_TerminalDocumentTemplateRule(type);
                case "Shared.Common.Entities.EggGraderEquipmentConsumable":
                    return __GetShape_EggGraderEquipmentConsumable(type);
                case "Shared.Common.Entities.DocumentProductionBatch":
                    return __GetShape_DocumentProductionBatch(type);
                case "Shared.Common.Entities.Lot":
                    return __GetShape_Lot(type);
                case "Shared.Common.Entities.DocumentTypeDocumentStatusMapping":
                    return __GetShape_DocumentTypeDocumentStatusMapping(type);
                case "Shared.Common.Enums.PropertyRequirement":
                    return __GetShape_PropertyRequirement(type);
                case "Shared.Common.Entities.HandlingUnitProduct":
                    return __GetShape_HandlingUnitProduct(type);
                case "Shared.Common.Entities.ProductionState":
                    return __GetShape_ProductionState(type);
                case "Shared.Common.Entities.PackSpecOperationType":
                    return __GetShape_PackSpecOperationType(type);
                case "Shared.Common.Entities.ProductPackagingLine":
                    return __GetShape_ProductPackagingLine(type);
                case "Shared.Common.Entities.ProductionBatch":
                    return __GetShape_ProductionBatch(type);
                case "Shared.Common.Entities.StockTrackingType":
                    return __GetShape_StockTrackingType(type);
                case "Shared.Common.Entities.EggGrader":
                    return __GetShape_EggGrader(type);
                case "System.Guid":
                    return __GetShape_Guid(type);
                case "Shared.Common.Entities.PackSpecLevel":
                    return __GetShape_PackSpecLevel(type);
                case "Shared.Common.Entities.ProductType":
                    return __GetShape_ProductType(type);
                case "Shared.Common.Entities.PackSpecWarehouse":
                    return __GetShape_PackSpecWarehouse(type);
                case "System.Int32":
                    return __GetShape_Int32(type);
                case "Shared.Common.Entities.EggProductionSystem":
                    return __GetShape_EggProductionSystem(type);
                case "Shared.Common.Entities.PackSpecProduct":
                    return __GetShape_PackSpecProduct(type);
                case "Shared.Common.Entities.CustomerAddress":
                    return __GetShape_CustomerAddress(type);
                case "Shared.Common.Entities.EggGraderType":
                    return __GetShape_EggGraderType(type);
                case "Shared.Common.Entities.EggGrade":
                    return __GetShape_EggGrade(type);
                case "Shared.Common.Entities.Vehicle":
                    return __GetShape_Vehicle(type);
                case "Shared.Common.Entities.User":
                    return __GetShape_User(type);
                case "Shared.Common.Entities.DocumentStatus":
                    return __GetShape_DocumentStatus(type);
                case "Shared.Common.Entities.BOM":
                    return __GetShape_BOM(type);
                case "Shared.Common.Entities.TerminalTemplateScreen":
                    return __GetShape_TerminalTemplateScreen(type);
                case "Shared.Common.Entities.Carrier":
                    return __GetShape_Carrier(type);
                case "Shared.Common.Entities.ProductionRunProduct":
                    return __GetShape_ProductionRunProduct(type);
                case "Shared.Common.Entities.ProductPackaging":
                    return __GetShape_ProductPackaging(type);
                case "Shared.Common.ValueObjects.EggProducerType":
                    return __GetShape_EggProducerType(type);
                case "Shared.Common.Entities.EggGraderProductMapping":
                    return __GetShape_EggGraderProductMapping(type);
                case "Shared.Common.Entities.TerminalType":
                    return __GetShape_TerminalType(type);
                case "Shared.Common.Entities.PackagingMaterialType":
                    return __GetShape_PackagingMaterialType(type);
                case "Shared.Common.Enums.CarrierTypeCode":
                    return __GetShape_CarrierTypeCode(type);
                case "Shared.Common.Entities.Terminal":
                    return __GetShape_Terminal(type);
                case "Shared.Common.Enums.OperationTypeCode":
                    return __GetShape_OperationTypeCode(type);
                case "Shared.Common.Entities.UOM":
                    return __GetShape_UOM(type);
                case "Shared.Common.Entities.ProductionRunBox":
                    return __GetShape_ProductionRunBox(type);
                case "Shared.Common.Entities.Series":
                    return __GetShape_Series(type);
                case "System.Decimal":
                    return __GetShape_Decimal(type);
                case "Shared.Common.Entities.EggGraderEquipment":
                    return __GetShape_EggGraderEquipment(type);
                case "Shared.Common.Entities.HandlingUnitType":
                    return __GetShape_HandlingUnitType(type);
                case "System.UInt64":
                    return __GetShape_UInt64(type);
                case "Shared.Common.Enums.PackSpecMaterialType":
                    return __GetShape_PackSpecMaterialType(type);
                case "Shared.Common.Entities.TerminalTemplate":
                    return __GetShape_TerminalTemplate(type);
                case "Data.Entities.Enums.UomType":
                    return __GetShape_UomType(type);
                case "Shared.Common.Entities.ProductionRunProductBatch":
                    return __GetShape_ProductionRunProductBatch(type);
                case "Shared.Common.Entities.EggDefect":
                    return __GetShape_EggDefect(type);
                case "Shared.Common.Entities.PackSpecMaterial":
                    return __GetShape_PackSpecMaterial(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggGraderProduct]":
                    return __GetShape_List_EggGraderProduct(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.BOMLine]":
                    return __GetShape_List_BOMLine(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductSupplier]":
                    return __GetShape_List_ProductSupplier(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductHandlingUnitTypeMapping]":
                    return __GetShape_List_ProductHandlingUnitTypeMapping(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggGraderLayingHouse]":
                    return __GetShape_List_EggGraderLayingHouse(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.DocumentLine]":
                    return __GetShape_List_DocumentLine(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggProducerSite]":
                    return __GetShape_List_EggProducerSite(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionRunSupplyBatch]":
                    return __GetShape_List_ProductionRunSupplyBatch(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.SupplierProductType]":
                    return __GetShape_List_SupplierProductType(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.Document]":
                    return __GetShape_List_Document(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductUom]":
                    return __GetShape_List_ProductUom(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.TerminalPrinter]":
                    return __GetShape_List_TerminalPrinter(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.DocumentStatusChange]":
                    return __GetShape_List_DocumentStatusChange(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.Location]":
                    return __GetShape_List_Location(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductEggSizeMapping]":
                    return __GetShape_List_ProductEggSizeMapping(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.DocumentLineAllocation]":
                    return __GetShape_List_DocumentLineAllocation(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionRunSupply]":
                    return __GetShape_List_ProductionRunSupply(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.Product]":
                    return __GetShape_List_Product(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackagingMaterialAllocation]":
                    return __GetShape_List_PackagingMaterialAllocation(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.TerminalDocumentTemplateRule]":
                    return __GetShape_List_TerminalDocumentTemplateRule(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggGraderEquipmentConsumable]":
                    return __GetShape_List_EggGraderEquipmentConsumable(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.DocumentProductionBatch]":
                    return __GetShape_List_DocumentProductionBatch(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.DocumentTypeDocumentStatusMapping]":
                    return __GetShape_List_DocumentTypeDocumentStatusMapping(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.HandlingUnitProduct]":
                    return __GetShape_List_HandlingUnitProduct(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackSpecOperationType]":
                    return __GetShape_List_PackSpecOperationType(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductPackagingLine]":
                    return __GetShape_List_ProductPackagingLine(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionBatch]":
                    return __GetShape_List_ProductionBatch(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackSpecLevel]":
                    return __GetShape_List_PackSpecLevel(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackSpecWarehouse]":
                    return __GetShape_List_PackSpecWarehouse(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackSpecProduct]":
                    return __GetShape_List_PackSpecProduct(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.CustomerAddress]":
                    return __GetShape_List_CustomerAddress(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.BOM]":
                    return __GetShape_List_BOM(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.TerminalTemplateScreen]":
                    return __GetShape_List_TerminalTemplateScreen(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionRunProduct]":
                    return __GetShape_List_ProductionRunProduct(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductPackaging]":
                    return __GetShape_List_ProductPackaging(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggGraderProductMapping]":
                    return __GetShape_List_EggGraderProductMapping(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.Terminal]":
                    return __GetShape_List_Terminal(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.UOM]":
                    return __GetShape_List_UOM(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionRunBox]":
                    return __GetShape_List_ProductionRunBox(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.EggGraderEquipment]":
                    return __GetShape_List_EggGraderEquipment(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.ProductionRunProductBatch]":
                    return __GetShape_List_ProductionRunProductBatch(type);
                case "System.Collections.Generic.List`1[Shared.Common.Entities.PackSpecMaterial]":
                    return __GetShape_List_PackSpecMaterial(type);
                case "System.Nullable`1[Shared.Common.Enums.InfeedTypeCode]":
                    return __GetShape_Nullable_InfeedTypeCode(type);
                case "System.Nullable`1[Shared.Common.Enums.BatchConfirmationPolicy]":
                    return __GetShape_Nullable_BatchConfirmationPolicy(type);
                case "System.Nullable`1[Data.Entities.Enums.StockMovementType]":
                    return __GetShape_Nullable_StockMovementType(type);
                case "System.Nullable`1[System.Int64]":
                    return __GetShape_Nullable_Int64(type);
                case "System.Nullable`1[System.DateTime]":
                    return __GetShape_Nullable_DateTime(type);
                case "System.Nullable`1[System.Guid]":
                    return __GetShape_Nullable_Guid(type);
                case "System.Nullable`1[System.Int32]":
                    return __GetShape_Nullable_Int32(type);
                case "System.Nullable`1[System.Decimal]":
                    return __GetShape_Nullable_Decimal(type);
                default:
                    return null;
            }
        }

        /// <summary>Gets an <see cref="global::PolyType.Abstractions.ITypeShape"/>, corresponding to <see cref="global::Shared.Common.Entities.EggGraderProduct"/>.</summary>
        public ITypeShape<global::Shared.Common.Entities.EggGraderProduct> EggGraderProduct => __EggGraderProduct ?? __Init_Singleton(ref __EggGraderProduct, __Create_EggGraderProduct());

        private ITypeShape<global::Shared.Common.Entities.EggGraderProduct> __Create_EggGraderProduct()
        {
            return new global::PolyType.SourceGenModel.SourceGenObjectTypeShape<global::Shared.Common.Entities.EggGraderProduct>
            {
                PropertiesFactory = __CreateProperties_EggGraderProduct,
                ConstructorFactory = __CreateConstructor_EggGraderProduct,
                Provider = this,
            };
        }
    }
}
