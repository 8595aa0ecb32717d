/*
 * Integer height codes from -2 to 5, one per line category. Being const, they are compiled into
 * the code that uses them.
 */
namespace Dorvomex.Settings;

public static class Parsing
{
    public const int heightBoundary = -2;
    public const int heightFacade = -1;
    public const int heightInternalWall = 0;
    public const int heightClosedWall = 1;
    public const int heightClosetLine = 2;
    public const int heightKitchenLine = 3;
    public const int heightVirtualEntrance = 4;
    public const int heightThiccKitchen = 5;
}
