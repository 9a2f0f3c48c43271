// Stand-in for Unity IAP's product types: ProductType, ProductDefinition, ProductMetadata, Product and ProductCollection.
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>How a product is bought.</summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
    }

    /// <summary>A product's id.</summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    /// <summary>What the store says of a product: here only a placeholder price.</summary>
    public class ProductMetadata
    {
        /// <summary>The price as the store shows it: "$0.99" for every product.</summary>
        public string localizedPriceString
        {
            get { return "$0.99"; }
        }
    }

    /// <summary>A product of the store.</summary>
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }
    }

    /// <summary>The products the store was initialised with.</summary>
    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        /// <summary>The product of that id, or null.</summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(product => product.definition.id == id);
        }
    }
}
