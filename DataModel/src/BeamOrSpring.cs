namespace DataModel
{
    /// <summary>
    /// Common base of springs and beams, the things an edge can carry besides supports. The shared
    /// EmptyModel stands for "none" in the selection lists.
    /// </summary>
    public class BeamOrSpring : Model
    {
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name", value);
                }
            }
        }

        /// <summary>
        /// The "no spring or beam" entry; it has no ID and is never saved.
        /// </summary>
        public static BeamOrSpring EmptyModel { get; } = new BeamOrSpring("keine", true);

        public bool IsEmptyEntry { get; private set; }

        private string mName;

        protected BeamOrSpring()
        {
        }

        protected BeamOrSpring(string name, bool isEmptyEntry)
        {
            mName = name;
            IsEmptyEntry = isEmptyEntry;
        }

        /// <summary>
        /// Lists and combo boxes show the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
