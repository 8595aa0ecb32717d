/*
 * Holds a list of door line options and which one is preferred. Rotate and Translate apply the
 * same transform to every option, so all options stay in step with each other.
 */
using System.Collections.Generic;
using ClipperLib;
using Dorvomex.DoorPlacing;

namespace Dorvomex.Entities;

public class DoorDesigner
{
    public List<DoorLine> DoorOptions { get; set; } = new List<DoorLine>();
    public int PreferredDoorOptionIndex { private get; set; }

    public DoorLine PreferredDoorOption()
    {
        // The index has only a public setter. An index outside the list, including the default 0
        // on an empty list, makes the List indexer throw ArgumentOutOfRangeException.
        return DoorOptions[PreferredDoorOptionIndex];
    }

    public void Rotate(IntPoint anchor, double angle)
    {
        for (int i = 0; i < DoorOptions.Count; i++)
        {
            DoorOptions[i].Rotate(anchor, angle);
        }
    }

    public void Translate(IntPoint vector)
    {
        for (int i = 0; i < DoorOptions.Count; i++)
        {
            DoorOptions[i].Translate(vector);
        }
    }
}
