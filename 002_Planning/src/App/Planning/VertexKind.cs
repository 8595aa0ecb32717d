/*
 * Point kinds; each value is a slot index in a three-slot one-hot label.
 */
namespace App.Planning;

internal enum VertexKind
{
    Corner = 0,
    Wall = 1,
    Facade = 2
}
