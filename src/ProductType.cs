/// <summary>
/// Kind of product. Stored by number in the data tables and saves, and by name in save keys and
/// mission parameters.
/// </summary>
public enum ProductType
{
    NaturalMat,
    RawMat,
    Bread,
    Cookie,
    Cake
}
