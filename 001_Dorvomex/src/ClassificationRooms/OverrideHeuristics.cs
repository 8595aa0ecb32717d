/*
 * Turns per-room neural network class probabilities into one function name per room, then edits
 * that labelling in place using rules based on the plan. Compute starts from each row's argmax and
 * applies the fixes in a set order: it ensures a bath reachable from a public room and keeps at
 * most one WC and one Living. It then turns a non-public entrance room into Circulation, ensures
 * at least one Bath, keeps baths from outnumbering bedrooms, and finally repairs bedrooms that
 * open to no allowed room. Most fixes relabel a room with its next most likely class, so
 * probability rows must line up with plan.Rooms by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;
using Dorvomex.Utils;

namespace Dorvomex.ClassificationRooms
{
    public static class OverrideHeuristics
    {
        /// <summary>
        /// Returns a new array with one function name per probability row; rows and plan.Rooms must
        /// share indexes, since the heuristics use both with the same i.
        /// </summary>
        public static string[] Compute(Plan plan, List<double[]> probabilitiesNeuralNetwork)
        {
            // The heuristics below write into this array in place.
            string[] roomFunctions = Common.DeepCopyArray(GetNNComputationArgmax(probabilitiesNeuralNetwork));

            // With exactly two rows the answer is fixed (row 0 Bath, row 1 Living), whatever the
            // probabilities or plan say.
            if (probabilitiesNeuralNetwork.Count == 2)
            {
                return new string[] { "Bath", "Living" };
            }

            EnsureBathOpensToPublicRoom(plan, probabilitiesNeuralNetwork, ref roomFunctions);
            // The new label picked by the switch skips the WC column, so each pass removes one WC
            // and the loop stops at one. Example: three WCs take two passes.
            while (roomFunctions.Count(i => i == "WC") > 1)
            {
                SwitchRoomFunctionDueToLowProbabilitiesNN("WC", probabilitiesNeuralNetwork, roomFunctions);
            }

            // Same reduction for Living, down to a single Living room.
            while (roomFunctions.Count(i => i == "Living") > 1)
            {
                SwitchRoomFunctionDueToLowProbabilitiesNN("Living", probabilitiesNeuralNetwork, roomFunctions);
            }

            CheckEntranceRoom(plan, roomFunctions);
            // Runs after the entrance step because that step may have turned the only Bath into
            // Circulation.
            EnsureAnyBath(probabilitiesNeuralNetwork, roomFunctions);

            // Keep no more bathrooms than bedrooms.
            while ((roomFunctions.Count(i => i == "Bath") > roomFunctions.Count(i => i == "Bed") &&
                roomFunctions.Count(i => i == "Bed") > 0) ||
                (roomFunctions.Count(i => i == "Bath") > 1 && roomFunctions.Count(i => i == "Bed") == 0))
            {
                // Example: 2 Bed and 3 Bath make one pass; 0 Bed and 2 Bath also make one pass,
                // leaving a single Bath; 0 Bed and 1 Bath make none.
                SwitchRoomFunctionDueToLowProbabilitiesNN("Bath", probabilitiesNeuralNetwork, roomFunctions);
            }

            // Runs last so it sees the final labels; it may still relabel a bedroom or one of its
            // neighbours.
            CheckBedroomConnections(plan, probabilitiesNeuralNetwork, roomFunctions);

            return roomFunctions;
        }

        /// <summary>
        /// For each Bed room, collects rooms whose shared boundary with it is longer than 900 and
        /// checks whether any of them has a function allowed for Bed. If none does, it makes
        /// whichever change costs the least probability: the bedroom takes its own next most likely
        /// class, or one neighbour takes its best allowed class below its current one. Labels
        /// changed for one bedroom are seen by bedrooms checked later.
        /// </summary>
        static void CheckBedroomConnections(Plan plan, List<double[]> probabilitiesNeuralNetwork, string[] roomFunctions)
        {
            HashSet<string> allowedBedConnections = Furnish.allowedDoorConnections["Bed"];
            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                if (roomFunctions[i] == "Bed")
                {
                    bool anyConnection = false;
                    List<int> connections = new List<int>();
                    for (int j = 0; j < plan.Rooms.Length; j++)
                    {
                        if (plan.Rooms[i].Boundary.ConnectivityLength(plan.Rooms[j].Boundary) > 900)
                        {
                            connections.Add(j);
                            if (allowedBedConnections.Contains(roomFunctions[j]))
                            {
                                anyConnection = true;
                            }
                        }
                    }

                    // After Overrides with group, in only B_bedroom = Bath + Bedroom
                    if (!anyConnection)
                    {
                        // Finding lowest prediction below bed
                        double predictionBedBed = probabilitiesNeuralNetwork[i][RoomFunctions.KnownIndexes[roomFunctions[i]]];
                        int indexOfHighestPredBedBed = 0;
                        double highestPrediction = 0;
                        // Finds the largest probability strictly below the Bed probability, so a
                        // class tied with Bed is passed over. Example: Bed 0.6, Bath 0.3, Living
                        // 0.1 gives 0.3 at the Bath index.
                        for (int k = 0; k < probabilitiesNeuralNetwork[i].Length; k++)
                        {
                            if (probabilitiesNeuralNetwork[i][k] < predictionBedBed &&
                                probabilitiesNeuralNetwork[i][k] > highestPrediction)
                            {
                                highestPrediction = probabilitiesNeuralNetwork[i][k];
                                indexOfHighestPredBedBed = k;
                            }
                        }

                        int indexOfHighestPredVal = 0;
                        int neighborIndex = 0;
                        double highestPredVal = 0;

                        // Across all neighbours, keeps the single allowed class with the highest
                        // probability that is still below that neighbour's current class.
                        foreach (int neighbor in connections)
                        {
                            for (int j = 0; j < probabilitiesNeuralNetwork[neighbor].Length; j++)
                            {
                                if (allowedBedConnections.Contains(RoomFunctions.Known[j]) &&
                                    probabilitiesNeuralNetwork[neighbor][j] < probabilitiesNeuralNetwork[neighbor][RoomFunctions.KnownIndexes[roomFunctions[neighbor]]] &&
                                    probabilitiesNeuralNetwork[neighbor][j] > highestPredVal)
                                {
                                    highestPredVal = probabilitiesNeuralNetwork[neighbor][j];
                                    neighborIndex = neighbor;
                                    indexOfHighestPredVal = j;
                                }
                            }
                        }

                        // Example: bedroom runner-up 0.3 against a neighbour's best allowed 0.25
                        // relabels the bedroom; 0.2 against 0.25 changes the neighbour instead.
                        // Ties go to the neighbour.
                        if (highestPrediction > highestPredVal)
                        {
                            roomFunctions[i] = RoomFunctions.Known[indexOfHighestPredBedBed]; // BBedroom
                        }
                        else
                        {
                            roomFunctions[neighborIndex] = RoomFunctions.Known[indexOfHighestPredVal]; // transformed bed -> whatever is allowed
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts exact, case-sensitive matches of targetRoom.
        /// </summary>
        static int GetCounts(string targetRoom, IEnumerable<string> roomFunctions)
        {
            int count = 0;
            foreach (string roomType in roomFunctions)
            {
                if (roomType == targetRoom)
                    count++;
            }

            return count;
        }

        #region Private Heauristics

        /// <summary>
        /// Acts only when there are at least two bedrooms and fewer baths than bedrooms. If no Bath
        /// shares a boundary at least one door width long with a room of a public function, the
        /// non-Bath room with the highest Bath probability becomes a Bath. Example: 3 Bed and 1
        /// Bath touching only a bedroom yields a second Bath.
        /// </summary>
        private static void EnsureBathOpensToPublicRoom(Plan plan, List<double[]> probabilitiesNeuralNetwork, ref string[] roomFunctions)
        {
            if(GetCounts("Bath", roomFunctions) < GetCounts("Bed", roomFunctions) && GetCounts("Bed",roomFunctions) >=2)
            {
                bool bathPublicAccess = false;
                for (int i = 0; i < roomFunctions.Length; i++)
                {
                    if (roomFunctions[i] == "Bath")
                    {
                        for (int j = 0; j < roomFunctions.Length; j++)
                        {
                            if (Furnish.publicRoomFunctions.Contains(roomFunctions[j]) && plan.Rooms[i].Boundary.ConnectivityLength(plan.Rooms[j].Boundary) >= Furniture.doorWidths[FurnitureType.Door])
                            {
                                // Is Bath connected to a public room?
                                bathPublicAccess = true;
                            }

                        }
                    }
                }
                if (!bathPublicAccess)
                {
                    // Select best bathroom from roomFunctions where not is bath in probabilities
                    double highestProbability = double.MinValue;
                    int roomIndex = 0;
                    for (int i = 0; i < probabilitiesNeuralNetwork.Count; i++)
                    {
                        if (roomFunctions[i] != "Bath")
                        {
                            double newProbability = probabilitiesNeuralNetwork[i][RoomFunctions.KnownIndexes["Bath"]];
                            if (newProbability > highestProbability)
                            {
                                highestProbability = newProbability;
                                roomIndex = i;
                            }
                        }
                    }

                    roomFunctions[roomIndex] = "Bath";
                }
            }
        }

        /// <summary>
        /// Only the room at plan.EntranceRoomIndex can change: it becomes Circulation unless its
        /// function is public. An index outside the array changes nothing.
        /// </summary>
        static void CheckEntranceRoom(Plan plan, string[] roomFunctions)
        {
            for (int i = 0; i < roomFunctions.Length; i++)
            {
                if (plan.EntranceRoomIndex == i && !Furnish.publicRoomFunctions.Contains(roomFunctions[i]))
                {
                    roomFunctions[i] = "Circulation";
                }
            }
        }

        /// <summary>
        /// If no Bath is left, relabels the room with the highest Bath probability among rooms
        /// whose function is not public, so public rooms keep their label.
        /// </summary>
        static void EnsureAnyBath(List<double[]> probabilitiesNeuralNetwork, string[] roomFunctions)
        {
            if (GetCounts("Bath", roomFunctions) == 0)
            {
                int indexOfHighest = 0;
                double highestProb = double.MinValue;
                for (int i = 0; i < roomFunctions.Length; i++)
                {
                    if (!Furnish.publicRoomFunctions.Contains(roomFunctions[i]))
                    {
                        double currentProb = probabilitiesNeuralNetwork[i][RoomFunctions.KnownIndexes["Bath"]];
                        if (currentProb > highestProb)
                        {
                            highestProb = currentProb;
                            indexOfHighest = i;
                        }
                    }
                }
                roomFunctions[indexOfHighest] = "Bath"; 
            }
        }

        /// <summary>
        /// Among rooms labelled roomFunction, takes the one whose probability for that function is
        /// lowest (the first one on ties) and relabels it with its highest-scoring other class.
        /// Example: WC rooms at 0.8 and 0.5; the 0.5 room moves to Bath if Bath, at 0.4, is its
        /// best remaining entry.
        /// </summary>
        static void SwitchRoomFunctionDueToLowProbabilitiesNN(string roomFunction, List<double[]> probabilities, string[] roomFunctions)
        {
            // Find lowest pred

            double lowestPred = double.MaxValue;
            int index = 0;
            for (int i = 0; i < roomFunctions.Length; i++)
            {
                if (roomFunctions[i] == roomFunction)
                {
                    double currentPred = probabilities[i][RoomFunctions.KnownIndexes[roomFunction]];
                    if (currentPred < lowestPred)
                    {
                        lowestPred = currentPred;
                        index = i;
                    }
                }
            }

            // Find highest prediction of any other room function
            int indexOfHighestPred = 0;
            double highestPrediction = double.MinValue;
            // Column of roomFunction in the probability rows; it is excluded so the new label
            // differs from the old one.
            int indexOfRoomFunction = Common.FindIndex(RoomFunctions.Known, knownFunction => knownFunction == roomFunction);
            for (int j = 0; j < probabilities[index].Length; j++)
            {
                if (j != indexOfRoomFunction)
                {
                    double currentPred = probabilities[index][j];
                    if (currentPred > highestPrediction)
                    {
                        highestPrediction = currentPred;
                        indexOfHighestPred = j;
                    }
                }
            }

            roomFunctions[index] = RoomFunctions.Known[indexOfHighestPred];
        }

        // Converts the list of RoomTypes (NNProbabilities) to the highest Argmax of the prediction per room
        static string[] GetNNComputationArgmax(List<double[]> probabilitiesNeuralNetwork)
        {
            string[] roomFunctions = new string[probabilitiesNeuralNetwork.Count];

            for (int i = 0; i < probabilitiesNeuralNetwork.Count; i++)
            {
                // MaxIndex gives the column of the largest probability, mapped to a name through
                // RoomFunctions.Known, so the column order must match Known.
                roomFunctions[i] = RoomFunctions.Known[probabilitiesNeuralNetwork[i].MaxIndex()];
            }

            return roomFunctions;
        }
        #endregion
    }
}
