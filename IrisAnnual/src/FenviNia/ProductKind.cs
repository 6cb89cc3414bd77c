/*
 * Kinds of product; Standard is the only member and so the default value.
 */
namespace FenviNia {
    internal enum ProductKind {
        
        Standard,
    }
}
