/*
 * Pairs a Mode with a ProductType in a struct whose properties are set only through its
 * constructor, and ToString formats both as text.
 */
namespace Workpapers.Next.Model
{
    public struct ApplicationType
    {
        public ApplicationType(Mode mode, ProductType productType) : this()
        {
            Mode = mode;
            ProductType = productType;
        }

        public Mode Mode { get; private set; }
        public ProductType ProductType { get; private set; }
        
        public override string ToString()
        {
            return $"Type: {ProductType}, Mode: {Mode}";
        }
    }
}
