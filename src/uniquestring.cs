/*
 * Wraps a string so that equality is by reference: two instances with the same text never compare
 * equal, and the hash code follows the object, not the text. The constructor, setter and ToString
 * work with copies made by string.Copy.
 */
namespace ExerciseTimer
{
    /// <summary>
    /// A string wrapper that is only equal to itself.
    /// </summary>
    public class UniqueString
    {
        private string value;

        public UniqueString(string value)
        {
            UniqueValue = string.Copy(value);
        }

        public string UniqueValue
        {
            get { return this.value; }
            set { this.value = string.Copy(value); }
        }

        public override string ToString()
        {
            return string.Copy(UniqueValue);
        }

        public override bool Equals(object obj)
        {
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
