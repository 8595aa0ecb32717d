/*
 * Turns a Plan into a sorted dictionary of named numeric features. These cover boundary, facade,
 * room and entrance measurements, each scaled and then passed through Normalize with its own
 * bounds, plus one count per room-area bucket. Compute reads the plan only through its boundary,
 * facades, rooms, entrance room index and entrance point. Each private helper reduces the room
 * list to one number or one array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry;
using Utils;
using static Geometry.Geo;
namespace Dorvomex.Entities;
public static class PlanFeatures
{
    /// <summary>
    /// This is the number of buckets passed to Common.Bin. Compute adds one feature per element of
    /// the array that Bin returns, named plan_amount_of_rooms_in_bucket_0 upward.
    /// </summary>
    private static int numBuckets = 5;
    /// <summary>
    /// These are the feature keys. They must stay distinct, because a repeated key in the
    /// collection initializer or in a later Add throws ArgumentException.
    /// </summary>
    private static string plan_area = "plan_area";
    private static string plan_length = "plan_length";
    private static string plan_convexity = "plan_convexity";
    private static string plan_bounding_box_min = "plan_bounding_box_min";
    private static string plan_bounding_box_max = "plan_bounding_box_max";
    private static string plan_facade_count = "plan_facade_count";
    private static string plan_facade_length = "plan_facade_length";
    private static string plan_room_count = "plan_room_count";
    private static string plan_smallest_area_room = "plan_smallest_area_room";
    private static string plan_largest_area_room = "plan_largest_area_room";
    private static string plan_second_largest_area_room = "plan_second_largest_area_room";
    private static string plan_entrance_room_area = "plan_entrance_room_area";
    private static string plan_entrance_room_length = "plan_entrance_room_length";
    private static string plan_entrance_room_convexity = "plan_entrance_room_convexity";
    private static string plan_entrance_room_bounding_box_min = "plan_entrance_room_bounding_box_min";
    private static string plan_entrance_room_bounding_box_max = "plan_entrance_room_bounding_box_max";
    private static string plan_entrance_facade_min_dist = "plan_entrance_facade_min_dist";

    private static string max_connectivity_count = "max_connectivity_count";

    /// <summary>
    /// Areas are divided by 1,000,000 and lengths by 1,000 before Normalize, so a boundary of area
    /// 12,000,000 enters Normalize(10, 300) as 12. Every entrance-room feature indexes Rooms with
    /// EntranceRoomIndex, which must be in range.
    /// </summary>
    public static SortedDictionary<string, double> Compute(Plan plan)
    {
        var featureDict = new SortedDictionary<string, double>()
        {
            //boundary
            { plan_area, (plan.Boundary.Area() / 1000000).Normalize(10, 300) },
            { plan_length, (plan.Boundary.Length() / 1000).Normalize(16, 100) },
            { plan_convexity, (plan.Boundary.Convexity()).Normalize(0, 1) },
            { plan_bounding_box_min, (new PFBoundingBox(plan.Boundary).MinSize() / 1000.0).Normalize(2, 20) },
            { plan_bounding_box_max, (new PFBoundingBox(plan.Boundary).MaxSize() / 1000.0).Normalize(2, 30) },

            //facades

            { plan_facade_count, ((double)plan.Facades.Length).Normalize(1, 10) },
            { plan_facade_length, ((double)SumLengthMultiPoints(plan.Facades) / 1000).Normalize(2, 60) },

            //rooms
            { plan_room_count, ((double)plan.Rooms.Length).Normalize(1, 16)},
            { plan_smallest_area_room,((GetSmallestRoom(plan) / 1000000).Normalize(0.1,12)) },
            { plan_largest_area_room, ((GetLargestRoom(plan) / 1000000).Normalize(12, 120)) },
            { plan_second_largest_area_room, ((GetSecondLargestRoom(plan) / 1000000).Normalize(8, 50))},
            // entrance room
            { plan_entrance_room_area, (plan.Rooms[plan.EntranceRoomIndex].Boundary.Area() / 1000000).Normalize(2, 120)},
            { plan_entrance_room_length, (plan.Rooms[plan.EntranceRoomIndex].Boundary.Length() / 1000).Normalize(5, 80)},
            { plan_entrance_room_convexity, (plan.Rooms[plan.EntranceRoomIndex].Boundary.Convexity()).Normalize(-1, 1)},
            { plan_entrance_room_bounding_box_min, (new PFBoundingBox(plan.Rooms[plan.EntranceRoomIndex].Boundary).MinSize() / 1000.0).Normalize(2, 16) },
            { plan_entrance_room_bounding_box_max, (new PFBoundingBox(plan.Rooms[plan.EntranceRoomIndex].Boundary).MaxSize() / 1000.0).Normalize(3, 30) },


            // entrance_facade
             { plan_entrance_facade_min_dist, (
                 CPDistancePolylines(plan.Facades, plan.Entrance.Point.ToIntPoint()) / 1000
                 ).Normalize(0.5, 16) },

            { max_connectivity_count, GetMaxConnectivityCount(plan).Normalize(1, 10) },
        };
        // The bucket features are added after the initializer. The SortedDictionary still
        // enumerates every key in sorted key order, not in insertion order.
        int[] roomCountPerBucket = CalculateNumBucketedAreaRooms(plan);
        for (int i = 0; i < roomCountPerBucket.Length; i++)
        {
            featureDict.Add($"plan_amount_of_rooms_in_bucket_{i}", ((double)roomCountPerBucket[i]).Normalize(0, 7));
        }

        return featureDict;
    }

    private static double GetMaxConnectivityCount(Plan plan)
    {
        // Each room's ConnectivityCount is measured against every room polygon with the argument
        // 900, and the highest value is kept.
        return plan.Rooms.Max(x => x.Boundary.ConnectivityCount(plan.GetRoomPolygons(), 900));
    }

    /// <summary>
    /// Takes the second largest room area, whatever the order of Rooms; a single room yields its own
    /// area.
    /// </summary>
    private static double GetSecondLargestRoom(Plan plan)
    {
        // Example: areas 5, 20 and 12 sort to 20, 12, 5, and ElementAt(1) gives 12. With no rooms
        // the index becomes Min(1, -1) = -1, and ElementAt throws ArgumentOutOfRangeException.
        return plan.Rooms.Select(room => room.Boundary.Area()).OrderByDescending(area => area)
            .ElementAt(Math.Min(1, plan.Rooms.Length - 1));
    }

    private static int[] CalculateNumBucketedAreaRooms(Plan plan)
    {
        // Areas are gathered in room order and handed to Common.Bin. Compute turns each per-bucket
        // count that Bin returns into one feature.
        var roomAreas = new List<double>();
        foreach (var room in plan.Rooms)
        {
            roomAreas.Add(room.Boundary.Area());
        }
        int[] bucketedSize = Common.Bin(roomAreas, numBuckets);
        return bucketedSize;
    }

    private static double GetLargestRoom(Plan plan)
    {
        return Common.MaxIfAny(plan.Rooms, room => room.Boundary.Area());
    }

    private static double GetSmallestRoom(Plan plan)
    {
        return Common.MinIfAny(plan.Rooms, room => room.Boundary.Area());
    }
}
