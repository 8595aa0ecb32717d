/*
 * Holds descriptive fields for a plan. Id, Country, Firm, Fit and Train are set by the
 * constructor, while External, Name, Project, City and Year are set through properties. External
 * is read by IndexerInfo and Planlibrary.RemoveCustomPlans, and Country is stored there as a byte.
 */
using System;

namespace Dorvomex.PlanLibrary.Meta
{
    /// <summary>
    /// Meta data about the lay-out. Not relevant for execution of Dorvomex, but useful information to categorize plans and enable fitting and machine learning.
    /// </summary>
    public class Meta
    {
        private int _id;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private Country _country;

        public Country Country
        {
            get { return _country; }
            set { _country = value; }
        }

        private string _firm;

        public string Firm
        {
            get { return _firm; }
            set { _firm = value; }
        }

        private bool _fit;

        public bool Fit
        {
            get { return _fit; }
            set { _fit = value; }
        }

        private bool _train;

        public bool Train
        {
            get { return _train; }
            set { _train = value; }
        }

        private bool _external;

        public bool External
        {
            get { return _external; }
            set { _external = value; }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _project;

        public string Project
        {
            get { return _project; }
            set { _project = value; }
        }

        private string _city;

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        private int _year;

        public int Year
        {
            get { return _year; }
            set { _year = value; }
        }

        /// <summary>
        /// Only five fields are set here; External stays false, the strings stay null and Year
        /// stays 0 until they are assigned.
        /// </summary>
        public Meta(int id, Country country, string firm, bool fit, bool train)
        {
            Id = id;
            Country = country;
            Firm = firm;
            Fit = fit;
            Train = train;
        }

        /// <summary>
        /// Copies all ten fields into a new instance, with the five that the constructor does not
        /// take supplied through the object initializer.
        /// </summary>
        public Meta DeepCopy()
        {
            return new Meta(Id, Country, Firm, Fit, Train) { External = External, Name = Name, Project = Project, City = City, Year = Year };
        }
    }
}
