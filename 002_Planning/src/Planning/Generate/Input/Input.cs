/*
 * Defines the input for a layout request and the operations that copy and transform it. A Geometry
 * holds the boundary polygon, the facade polylines, the entrance point and the required rooms with
 * their locations. Preferences holds a Program of room counts and a country string, and Settings
 * holds an entrance flag and a try index. Input bundles these three parts with a string, and Total
 * wraps one Input. Input.DeepCopy builds a new object graph by calling each part's own DeepCopy.
 * Input.Rotate and Input.ReflectYZ pass straight to Geometry, which applies the transform to every
 * spatial part.
 */
namespace Planning.Generate.Input
{
    using System.Collections.Generic;
	using System.Linq;
    using geom = global::Geometry;

    /// <summary>
    /// The constructor stores the facade and required-room lists as passed, not copied, so a caller
    /// that later edits those lists changes this instance too.
    /// </summary>
    public class Geometry
    {
        private geom.PFPolygon boundary;
        private List<geom.PFPolyline> facades;
        private geom.PFPoint entrance;
        private List<Override> requiredRooms;
        
        public geom.PFPolygon Boundary { get => boundary; set => boundary = value; }
        public List<geom.PFPolyline> Facades { get => facades; set => facades = value; }
        public geom.PFPoint Entrance { get => entrance; set => entrance = value; }
        public List<Override> RequiredRooms { get => requiredRooms; set => requiredRooms = value; }

        public Geometry(geom.PFPolygon boundary, List<geom.PFPolyline> facades, geom.PFPoint entrance, List<Override> requiredRooms)
        {
            Boundary = boundary;
            Facades = facades;
            Entrance = entrance;
            RequiredRooms = requiredRooms;
        }

        /// <summary>
        /// Rebuilds each part through its own DeepCopy and copies the rooms through CopyOverrides.
        /// Boundary, Facades, Entrance and RequiredRooms are all dereferenced here, so none of them
        /// may be null.
        /// </summary>
        public Geometry DeepCopy()
        {
            return new Geometry(Boundary.DeepCopy(), Facades.Select(x => x.DeepCopy()).ToList(), Entrance.DeepCopy(), CopyOverrides());
        }

        /// <summary>
        /// Copies each Override in list order into a new list, so an empty list gives an empty
        /// list. Each copy keeps its RoomFunction and gets a copied Location.
        /// </summary>
        private List<Override> CopyOverrides()
        {
            List<Override> copied = new();
            foreach (var requiredRoom in RequiredRooms)
            {
                copied.Add(requiredRoom.DeepCopy());
            }
            return copied;
        }

        /// <summary>
        /// Rotates every spatial part about the same anchor by the same angle so that they stay
        /// aligned. For required rooms only Location is rotated, and RoomFunction is left
        /// unchanged.
        /// </summary>
        public void Rotate(ClipperLib.IntPoint anchor, double angle)
        {
            Boundary.Rotate(anchor, angle);
            for (int i = 0; i < Facades.Count; i++)
            {
                Facades[i].Rotate(anchor, angle);
            }
            Entrance.Rotate(anchor, angle);
            for (int i = 0; i < RequiredRooms.Count; i++)
            {
                RequiredRooms[i].Location.Rotate(anchor, angle);
            }
        }

        /// <summary>
        /// Applies MirrorYZ to the same parts as Rotate, and in the same order, so the boundary,
        /// facades, entrance and room locations stay consistent with one another.
        /// </summary>
        public void ReflectYZ()
        {
            Boundary.MirrorYZ();
            for (int i = 0; i < Facades.Count; i++)
            {
                Facades[i].MirrorYZ();
            }
            Entrance.MirrorYZ();
            for (int i = 0; i < RequiredRooms.Count; i++)
            {
                RequiredRooms[i].Location.MirrorYZ();
            }
        }
    }

    public class Input
    {
        private Geometry geometry;
        private Preferences preferences;
        private Settings settings;
        private string emailAddress;
        
        public Geometry Geometry { get => geometry; set => geometry = value; }
        public Preferences Preferences { get => preferences; set => preferences = value; }
        public Settings Settings { get => settings; set => settings = value; }
        public string EmailAddress { get => emailAddress; set => emailAddress = value; }

        public Input(Geometry geometry, Preferences preferences, Settings settings, string emailAddress)
        {
            this.Geometry = geometry;
            this.Preferences = preferences;
            this.Settings = settings;
            this.EmailAddress = emailAddress;
        }

        /// <summary>
        /// The string is passed as is, which is enough because strings are immutable. The other
        /// three parts are rebuilt through their own DeepCopy.
        /// </summary>
        public Input DeepCopy()
        {
            return new Input(geometry.DeepCopy(), preferences.DeepCopy(), settings.DeepCopy(), EmailAddress);
        }

        /// <summary>
        /// Only geometry is transformed, because preferences and settings hold no coordinates.
        /// </summary>
        public void Rotate(ClipperLib.IntPoint anchor, double angle)
        {
            geometry.Rotate(anchor, angle);
        }

        public void ReflectYZ()
        {
           geometry.ReflectYZ();
        }
    }

    /// <summary>
    /// e.g. as the result of a prediction.
    /// </summary>
    public class Override
    {
        /// <summary>
        /// Pairs a room function name with the point it is tied to.
        /// </summary>
        private string roomFunction;
        private geom.PFPoint location;
        
        public string RoomFunction { get => roomFunction; set => roomFunction = value; }
        public geom.PFPoint Location { get => location; set => location = value; }

        public Override(string roomFunction, geom.PFPoint location)
        {
            RoomFunction = roomFunction;
            Location = location;
        }

        /// <summary>
        /// Being internal, this can only be called from within this assembly, for example from
        /// Geometry.CopyOverrides.
        /// </summary>
        internal Override DeepCopy()
        {
            return new Override(RoomFunction, Location.DeepCopy());
        }
    }

    public class Preferences
    {
        private Program program;
        private string country;
        
        public Program Program { get => program; set => program = value; }
        public string Country { get => country; set => country = value; }


        public Preferences(Program program, string country)
        {
            this.Program = program;
            this.Country = country;
        }

        public Preferences DeepCopy()
        {
            // Program is copied, while Country is a string and is shared as is.
            return new Preferences(Program.DeepCopy(), Country);
        }
    }

    /// <summary>
    /// Counts of bedrooms, baths, toilets.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The constructor makes no range check, so any int is stored as a count.
        /// </summary>
        private int beds;
        private int baths;
        private int wc;
        private int storage;
        private int kitchen;
        private int walkInCloset;
        private int fuseBox;
        private int shaft;
        
        public int Beds { get => beds; set => beds = value; }
        public int Baths { get => baths; set => baths = value; }
        public int WC { get => wc; set => wc = value; }
        public int Storage { get => storage; set => storage = value; }
        public int Kitchen { get => kitchen; set => kitchen = value; }
        public int WalkInCloset { get => walkInCloset; set => walkInCloset = value; }
        public int FuseBox { get => fuseBox; set => fuseBox = value; }
        public int Shaft { get => shaft; set => shaft = value; }

        public Program(int beds, int baths, int wc, int storage, int kitchen, int walkInCloset, int fuseBox, int shaft)
        {
            Beds = beds;
            Baths = baths;
            WC = wc;
            Storage = storage;
            Kitchen = kitchen;
            WalkInCloset = walkInCloset;
            FuseBox = fuseBox;
            Shaft = shaft;
        }

        public Program DeepCopy()
        {
            // Every field is an int and is copied by value, so the new Program shares nothing with
            // this one.
            return new Program(Beds, Baths, WC, Storage, Kitchen, WalkInCloset, FuseBox, Shaft);
        }
    }

    /// <summary>
    /// TryIndex denotes the number of times this has been run, defaulted to 0. It will determine the outcome of randomness. 
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The only constructor overwrites this initializer, so the value always comes from the
        /// caller.
        /// </summary>
        private bool allowEntranceToAdjust = true;
        private int tryIndex;
        
        public bool AllowEntranceToAdjust { get => allowEntranceToAdjust; set => allowEntranceToAdjust = value; }
        public int TryIndex { get => tryIndex; set => tryIndex = value; }
        
        public Settings(bool allowEntranceToAdjust, int tryIndex)
        {
            AllowEntranceToAdjust = allowEntranceToAdjust;
            TryIndex = tryIndex;
        }
        
        public Settings DeepCopy()
        {
            return new Settings(AllowEntranceToAdjust, TryIndex);
        }
    }
    
    /// <summary>
    /// Holds one Input under the lowercase property body, which is backed by the field content.
    /// </summary>
    public class Total
    {
        private Input content;
        
        public Input body { get => content; set => content = value; }
        
        public Total(Input body)
        {
            this.body = body;
        }
    }
}
