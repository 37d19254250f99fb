#nullable enable
namespace PolyType.SourceGenerator
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PolyType.SourceGenerator.PolyTypeGenerator", "1.2.1+ac6dc95871")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed partial class TypeShapeProvider_Shared_Common : global::PolyType.SourceGenModel.SourceGenTypeShapeProvider
    {
        private global::PolyType.Abstractions.IConstructorShape __CreateConstructor_InventoryFilter()
            => new PolyType.SourceGenModel.SourceGenConstructorShape<global::Shared.Common.Filters.InventoryFilter, global::PolyType.SourceGenModel.EmptyArgumentState>
            {
                DeclaringType = (global::PolyType.Abstractions.IObjectTypeShape<global::Shared.Common.Filters.InventoryFilter>)InventoryFilter,
                DefaultConstructor = static () => new global::Shared.Common.Filters.InventoryFilter(),
                MethodBaseFactory = static () => typeof(global::Shared.Common.Filters.InventoryFilter).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Type.EmptyTypes, null),
                IsPublic = true,
            };

        private ITypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme>? __HandlingUnitIdentifierScheme;
        public ITypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme> HandlingUnitIdentifierScheme => __HandlingUnitIdentifierScheme ?? this.__Init_Singleton<ITypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme>>(ref __HandlingUnitIdentifierScheme, __Create_HandlingUnitIdentifierScheme());

        private ITypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme> __Create_HandlingUnitIdentifierScheme()
        {
            PolyType.SourceGenModel.SourceGenEnumTypeShape<global::Shared.Common.Enums.HandlingUnitIdentifierScheme, int> result = new()
            {
                UnderlyingTypeFactory = () => Int32,
                Members = __CreateMemberDictionary_HandlingUnitIdentifierScheme(),
            };

            result.Provider = this;
            return result;
        }

        private static global::System.Collections.Generic.IReadOnlyDictionary<string, int> __CreateMemberDictionary_HandlingUnitIdentifierScheme()
            => new global::System.Collections.Generic.Dictionary<string, int>
            {
                ["Lpn"] = 0,
                ["Sscc"] = 1,
            };

        private ITypeShape<global::Shared.Common.SerializableOrderCriterion>? __SerializableOrderCriterion;
        public ITypeShape<global::Shared.Common.SerializableOrderCriterion> SerializableOrderCriterion => __SerializableOrderCriterion ?? this.__Init_Singleton<ITypeShape<global::Shared.Common.SerializableOrderCriterion>>(ref __SerializableOrderCriterion, __Create_SerializableOrderCriterion());

        private ITypeShape<global::Shared.Common.SerializableOrderCriterion> __Create_SerializableOrderCriterion()
        {
            PolyType.SourceGenModel.SourceGenObjectTypeShape<global::Shared.Common.SerializableOrderCriterion> result = new()
            {
                PropertiesFactory = __CreateProperties_SerializableOrderCriterion,
                ConstructorFactory = __CreateConstructor_SerializableOrderCriterion,
            };

            result.Provider = this;
            return result;
        }

        private global::PolyType.Abstractions.IPropertyShape[] __CreateProperties_SerializableOrderCriterion() =>
            [
                new PolyType.SourceGenModel.SourceGenPropertyShape<global::Shared.Common.SerializableOrderCriterion, string>
                {
                    Position = 0,
                    Name = "PropertyName",
                    DeclaringType = (global::PolyType.Abstractions.IObjectTypeShape<global::Shared.Common.SerializableOrderCriterion>)SerializableOrderCriterion,
                    PropertyType = String,
                    Getter = static (ref global::Shared.Common.SerializableOrderCriterion obj) => obj.PropertyName,
                    Setter = static (ref global::Shared.Common.SerializableOrderCriterion obj, string value) => obj.PropertyName = value,
                    MemberInfoFactory = static () => typeof(global::Shared.Common.SerializableOrderCriterion).GetProperty("PropertyName", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Type.EmptyTypes, null),
                    IsGetterPublic = true,
                    IsSetterPublic = true,
                    IsGetterNonNullable = true,
                    IsSetterNonNullable = true,
                },
                new PolyType.SourceGenModel.SourceGenPropertyShape<global::Shared.Common.SerializableOrderCriterion, global::Shared.Common.ValueObjects.SortDirection>
                {
                    Position = 1,
                    Name = "Direction",
                    DeclaringType = (global::PolyType.Abstractions.IObjectTypeShape<global::Shared.Common.SerializableOrderCriterion>)SerializableOrderCriterion,
                    PropertyType = SortDirection,
                    Getter = static (ref global::Shared.Common.SerializableOrderCriterion obj) => obj.Direction,
                    Setter = static (ref global::Shared.Common.SerializableOrderCriterion obj, global::Shared.Common.ValueObjects.SortDirection value) => obj.Direction = value,
                    MemberInfoFactory = static () => typeof(global::Shared.Common.SerializableOrderCriterion).GetProperty("Direction", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Shared.Common.ValueObjects.SortDirection), global::System.Type.EmptyTypes, null),
                    IsGetterPublic = true,
                    IsSetterPublic = true,
                    IsGetterNonNullable = true,
                    IsSetterNonNullable = true,
                },
            ];

        private global::PolyType.Abstractions.IConstructorShape __CreateConstructor_SerializableOrderCriterion()
            => new PolyType.SourceGenModel.SourceGenConstructorShape<global::Shared.Common.SerializableOrderCriterion, global::PolyType.SourceGenModel.SmallArgumentState<(string PropertyName, global::Shared.Common.ValueObjects.SortDirection Direction)>>
            {
                DeclaringType = (global::PolyType.Abstractions.IObjectTypeShape<global::Shared.Common.SerializableOrderCriterion>)SerializableOrderCriterion,
                ParametersFactory = __CreateConstructorParameters_SerializableOrderCriterion,
                ArgumentStateConstructor = static () => new global::PolyType.SourceGenModel.SmallArgumentState<(string PropertyName, global::Shared.Common.ValueObjects.SortDirection Direction)>((default!, default!), 2, 0b11),
                ParameterizedConstructor = static (ref state) => new global::Shared.Common.SerializableOrderCriterion(state.Arguments.Item1, state.Arguments.Item2),
                MethodBaseFactory = static () => typeof(global::Shared.Common.SerializableOrderCriterion).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, [typeof(string), typeof(global::Shared.Common.ValueObjects.SortDirection)], null),
                IsPublic = true,
            };

        private global::PolyType.Abstractions.IParameterShape[] __CreateConstructorParameters_SerializableOrderCriterion() =>
            [
                new PolyType.SourceGenModel.SourceGenParameterShape<global::PolyType.SourceGenModel.SmallArgumentState<(string PropertyName, global::Shared.Common.ValueObjects.SortDirection Direction)>, string>
                {
                    Position = 0,
                    Name = "PropertyName",
                    ParameterType = String,
                    Kind = global::PolyType.Abstractions.ParameterKind.MethodParameter,
                    IsRequired = true,
                    IsNonNullable = true,
                    IsPublic = true,
                    DefaultValue = null,
                    Getter = static (ref state) => state.Arguments.Item1,
                    Setter = static (ref state, value) => { state.Arguments.Item1 = value; state.MarkArgumentSet(0); },
                    ReflectionInfoFactory = static () => typeof(global::Shared.Common.SerializableOrderCriterion).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, [typeof(string), typeof(global::Shared.Common.ValueObjects.SortDirection)], null)?.GetParameters()[0],
                },
                new PolyType.SourceGenModel.SourceGenParameterShape<global::PolyType.SourceGenModel.SmallArgumentState<(string PropertyName, global::Shared.Common.ValueObjects.SortDirection Direction)>, global::Shared.Common.ValueObjects.SortDirection>
                {
                    Position = 1,
                    Name = "Direction",
                    ParameterType = SortDirection,
                    Kind = global::PolyType.Abstractions.ParameterKind.MethodParameter,
                    IsRequired = true,
                    IsNonNullable = true,
                    IsPublic = true,
                    Getter = static (ref state) => state.Arguments.Item2,
                    Setter = static (ref state, value) => { state.Arguments.Item2 = value; state.MarkArgumentSet(1); },
                    ReflectionInfoFactory = static () => typeof(global::Shared.Common.SerializableOrderCriterion).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, [typeof(string), typeof(global::Shared.Common.ValueObjects.SortDirection)], null)?.GetParameters()[1],
                },
            ];

        public ITypeShape<string> String { get; }

        private ITypeShape<global::Shared.Common.Entities.OfflineShipmentStatus>? __OfflineShipmentStatus;
        public ITypeShape<global::Shared.Common.Entities.OfflineShipmentStatus> OfflineShipmentStatus => __OfflineShipmentStatus ?? this.__Init_Singleton<ITypeShape<global::Shared.Common.Entities.OfflineShipmentStatus>>(ref __OfflineShipmentStatus, __Create_OfflineShipmentStatus());

        private ITypeShape<global::Shared.Common.Entities.OfflineShipmentStatus> __Create_OfflineShipmentStatus()
        {
            PolyType.SourceGenModel.SourceGenObjectTypeShape<global::Shared.Common.Entities.OfflineShipmentStatus> result = new()
            {
                PropertiesFactory = __CreateProperties_OfflineShipmentStatus,
                ConstructorFactory = __CreateConstructor_OfflineShipmentStatus,
            };

            result.Provider = this;
            return result;
        }

        public ITypeShape<int> Int32 { get; }
        public ITypeShape<global::Shared.Common.Filters.InventoryFilter> InventoryFilter { get; }

        public ITypeShape<global::Shared.Common.ValueObjects.SortDirection> SortDirection { get; }
    }
}
