/*
 * Names a block plus two flags. Equals compares all three, but as an overload rather than an
 * override it applies only when called directly.
 */
namespace Dorvomex.Furnishing.Entities.Block;

public class BlockIdentifier
{
    public string Name { get; set; }
    public bool Rhino { get; set; }

    public bool TwoDimensional { get; set; }

    public BlockIdentifier(string name, bool rhino, bool twoDimensional)
    {
        Name = name;
        Rhino = rhino;
        TwoDimensional = twoDimensional;
    }

    public bool Equals(BlockIdentifier other)
    {
        return Name == other.Name && Rhino == other.Rhino && TwoDimensional == other.TwoDimensional;
    }
}
