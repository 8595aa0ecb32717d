/*
 * Lists the furniture kinds as an enum. The kitchen stove and sink get a two-point wall check when
 * they are placed.
 */
using ClipperLib;
using Geometry;
using Dorvomex.Entities;
using Dorvomex.Furnishing.Entities.Block;

namespace Dorvomex.Furnishing;

public enum FurnitureType
{
    /// <summary>
    /// Values are implicit integers from 0 in declaration order, so inserting or reordering members
    /// changes the numbers of all the members after them.
    /// </summary>
    Chair,
    SofaSmall,
    SofaLarge,
    CoffeeSmall,
    CoffeeLarge,
    TV,
    DiningTwo,
    DiningFour,
    DiningSix,
    Study,
    Bed,
    BedSingle,
    KitchenSink,
    KitchenStove,
    KitchenFridge,
    Shower,
    Sink,
    DoubleSink,
    Toilet,
    Bath,
    Door,
    DoorEntrance,
    DiningThree,
    SofaCorner,
    SofaBed,
    SquareCoffeeTable,
    DiningRound,
    BedWithoutSides,
    SinkToilet,
    SeatingXS,
    SeatingS,
    SeatingSWide,
    SeatingM,
    SeatingMDeep,
    SeatingMDeepest,
    SeatingL,
    SeatingLWithoutTV,
    MiniDoor,
    SlidingDoor,
    DoubleDoor,
    SmallDoor,
    DiningEight,
    Laundry,
    Piano,
    SeatingXSWide,
    SeatingXL,
    DiningSixB,
    Kitchen,
    KitchenThicc,
    Closet,
    External,
    FuseBoxDoor,
}
