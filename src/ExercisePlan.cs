/*
 * Holds an exercise plan's settings and exercise list, which XmlSerializer reads and writes
 * through the public properties in their Order, and derives per-exercise times from them.
 * RecalculatePlanTimes parses optional time prefixes from each name into two parallel lists and
 * sums them. The ExerciseTimes and ExerciseBreaks getters run it lazily on first use, and
 * GetDeepCopy runs it for the copy. The totals and lists are cached, so editing a property or the
 * name list does not refresh them until RecalculatePlanTimes runs again. Equals compares only the
 * serialized values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExerciseTimer
{
    [Serializable]
    public class ExercisePlan
    {
        /// <summary>
        /// Path of the plan's file. The XmlIgnore on FileName keeps it out of the XML, so a loaded
        /// plan gets its path from the caller.
        /// </summary>
        [NonSerialized]
        private string fileName = string.Empty;

        #region serialized fields
        /// <summary>
        /// Defaults for a new plan. XmlSerializer creates the object with the parameterless
        /// constructor, so an element missing from a file keeps these values.
        /// </summary>
        private string name = "unnamed plan";
        private int sets = 1;
        private int secondsPerExercise = 30;
        private int secondsBetweenExercises = 10;
        private List<string> exerciseNames = new List<string>();
        #endregion

        /// <summary>
        /// Caches built by RecalculatePlanTimes, where entry i belongs to exerciseNames[i]. The
        /// lists are null until the first calculation, and the totals are the sums for one set.
        /// </summary>
        private List<int> exerciseTimes;
        private List<int> exerciseBreaks;
        private int totalBreakSeconds;
        private int totalExerciseSeconds;

        [XmlIgnore]
        public int TotalBreakSeconds
        {
            get { return totalBreakSeconds; }
        }
        [XmlIgnore]
        public int TotalExerciseSeconds
        {
            get { return totalExerciseSeconds; }
        }
        [XmlIgnore]
        public int TotalPlanSeconds
        {
            // Uses the cached per-set totals but the live Sets value. Example: two plain names
            // with defaults 30 and 10 give (20 + 60) * 3 sets = 240, and the totals are 0 before
            // any recalculation.
            get { return (totalBreakSeconds + totalExerciseSeconds) * sets; }
        }
        [XmlIgnore]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        [XmlElement(Order = 1)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlElement(Order = 2)]
        public int Sets
        {
            get { return sets; }
            set { sets = value; }
        }

        [XmlElement(Order = 3)]
        public int SecondsPerExercise
        {
            get { return secondsPerExercise; }
            set { secondsPerExercise = value; }
        }

        [XmlElement(Order = 4)]
        public int SecondsBetweenExercises
        {
            get { return secondsBetweenExercises; }
            set { secondsBetweenExercises = value; }
        }

        /// <summary>
        /// List of exercise names and (possible) according times
        /// </summary>
        /// <example>example: "Pushups" (uses default times set above), "30:Situps" (30 seconds exercise, default break), "40:15:Dipps" (40 seconds exercise, 15 seconds break)</example>
        [XmlElement(Order = 5)]
        public List<string> ExerciseNames
        {
            get
            {
                return exerciseNames;
            }
            set
            {
                exerciseNames = value;
            }
        }
        [XmlIgnore]
        public List<int> ExerciseTimes
        {
            get
            {
                // Built on first access only, so later changes to the names or defaults need an
                // explicit RecalculatePlanTimes call.
                if (exerciseTimes == null)
                {
                    RecalculatePlanTimes();                    
                }
                return exerciseTimes;
            }
        }
        [XmlIgnore]
        public List<int> ExerciseBreaks
        {
            get
            {
                if (exerciseBreaks == null)
                {
                    RecalculatePlanTimes();
                }
                return exerciseBreaks;
            }
        }

        /// <summary>
        /// FileName and the cached times are not compared, so a plan saved under another path still
        /// equals its snapshot. Names are compared in order and case-sensitively.
        /// </summary>
        public override bool Equals(object obj)
        {
            ExercisePlan other = obj as ExercisePlan;
            if (other == null)
            {
                return false;
            }
            if (!Name.Equals(other.Name)) return false;
            if (!Sets.Equals(other.Sets)) return false;
            if (!SecondsPerExercise.Equals(other.SecondsPerExercise)) return false;
            if (!SecondsBetweenExercises.Equals(other.SecondsBetweenExercises)) return false;
            if (!ExerciseNames.Count.Equals(other.ExerciseNames.Count)) return false;
            for (int i = 0; i < ExerciseNames.Count; i++)
            {
                if (!ExerciseNames[i].Equals(other.ExerciseNames[i])) return false;
            }
            return true;
        } 

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public ExercisePlan() { }

        /// <summary>
        /// FileName is copied too. The new plan starts with an empty name list from its field
        /// initializer, and the final recalculation fills its caches so the copy reports times
        /// without a further call.
        /// </summary>
        public ExercisePlan GetDeepCopy()
        {
            ExercisePlan newEtp = new ExercisePlan();
            newEtp.FileName = string.Copy(FileName);
            newEtp.Name = string.Copy(Name);
            newEtp.Sets = Sets;
            newEtp.SecondsPerExercise = SecondsPerExercise;
            newEtp.SecondsBetweenExercises = SecondsBetweenExercises;
            for (int i = 0; i < ExerciseNames.Count; i++)
            {
                newEtp.ExerciseNames.Add(string.Copy(ExerciseNames[i]));
            }
            newEtp.RecalculatePlanTimes();
            return newEtp;
        }
       
        /// <summary>
        /// Refreshes the lists ExerciseTimes and ExerciseBreaks. Then returns the total plan seconds.
        /// Default times are set from plan, parsed times will be used as possible.
        /// Uses time data of the exercise strings; time information stands before the exercise name, separated with ':'
        /// e.g. "25:Lunges (left)", "Pushups", "40:30:Sit-ups" means
        ///      (1) Lunges (left) for 25 sec with default sec. between exercices
        ///      (2) Pushups for default sec. with default sec. between exercices
        ///      (3) Sit-ups for 40 sec with 30 sec break
        /// </summary>
        /// <returns>total plan time in seconds</returns>
        public int RecalculatePlanTimes()
        {
            totalExerciseSeconds = 0;
            totalBreakSeconds = 0;
            exerciseTimes = new List<int>();
            exerciseBreaks = new List<int>();
            for (int i = 0; i < exerciseNames.Count; i++)
            {
                int exerciseTime = secondsPerExercise;
                int exerciseBreakTime = secondsBetweenExercises;

                string exName = string.Copy(exerciseNames[i]);

                // parse time stuff
                int parsedTime = 0;
                // Splitting on every ':' turns "40:15:Dipps" into three parts, giving 40 seconds
                // of exercise and a 15-second break. "30:Situps" gives two parts and keeps the
                // default break, and "Pushups" gives one part and keeps both defaults.
                string[] parts = exName.Split(':');
                if (parts.Length >= 2)
                {
                    // A part that is not an integer keeps the default, and a negative number is
                    // made positive, so "-20:Run" lasts 20 seconds. A value of int.MinValue makes
                    // Math.Abs throw OverflowException.
                    if (int.TryParse(parts[0], out parsedTime))
                    {
                        exerciseTime = Math.Abs(parsedTime);
                    }
                }
                if (parts.Length >= 3)
                {
                    if (int.TryParse(parts[1], out parsedTime))
                    {
                        exerciseBreakTime = Math.Abs(parsedTime);
                    }
                }
                exerciseTimes.Add(exerciseTime);
                exerciseBreaks.Add(exerciseBreakTime);

                totalExerciseSeconds += exerciseTime;
                totalBreakSeconds += exerciseBreakTime;
            }
            // Same value as TotalPlanSeconds; an empty name list gives 0.
            return (totalBreakSeconds + totalExerciseSeconds) * sets;
        }
    }
}
