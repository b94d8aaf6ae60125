/// <summary>
/// Kind of building. NaturalFacility is the default value on purpose: ProductionModel gives
/// production state to every building whose type is not the default, and natural facilities have
/// none.
/// </summary>
public enum BuildingType
{
    NaturalFacility,
    RawMatFacility,
    ProductionFacility,
    FunctionalFacility,
    Road,
    NaturalMat
}
