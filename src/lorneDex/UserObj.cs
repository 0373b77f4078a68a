using System;

namespace lorneDex
{
    public class UserObj
    {
        public string nickname { get; set; }
        public long id { get; set; }
        public int selected { get; set; }

        public UserObj() { }
        public UserObj(string name, long recId, Boolean sel)
        {
            nickname = name;
            id = recId;
            // Flag is stored as 1 or 0 rather than a bool.
            selected = sel ? 1 : 0;
        }

        public override string ToString() { return nickname; }

        public override bool Equals(System.Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null)
                return false;

            // Any instance assignable to UserObj matches by id alone; nickname and selected are
            // ignored.
            UserObj compare = obj as UserObj;
            if (compare == null)
                return false;
            else
                return id == compare.id;
        }

        public int CompareTo(UserObj compare)
        {
            // A null value means that this object is greater.
            if (compare == null)
            {
                return 1;
            }
            else
                return this.id.CompareTo(compare.id);
        }

        /// <summary>
        /// Equal ids always give equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
