/*
 * Three-state bathroom WC choice; DontCare is first, so it is the default.
 */
namespace Dorvomex.Furnishing.FurniturePlacing.FurnitureBathPlacing;

public enum WCInBathroom 
{
    DontCare,
    Yes,
    No,
}
