using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductPackagingModel : ObservableObject
    {
        private readonly ProductPackaging _productPackaging;

        public ProductPackagingModel(ProductPackaging productPackaging)
        {
            _productPackaging = new ProductPackaging
            {
                Id = productPackaging.Id,
                ProductId = productPackaging.ProductId,
                Name = productPackaging.Name,
                GTIN = productPackaging.GTIN,
                BaseUoMId = productPackaging.BaseUoMId,
                Quantity = productPackaging.Quantity,
                IsDefault = productPackaging.IsDefault,
            };
        }

        public Guid? Id => _productPackaging.Id;

        public bool IsDefault => _productPackaging.IsDefault;

        /// <summary>
        /// The model is read-only, so it hands out the same entity every time: select lists built from
        /// it and the value chosen from them are the same instances.
        /// </summary>
        public ProductPackaging GetEntity()
        {
            return _productPackaging;
        }
    }
}
