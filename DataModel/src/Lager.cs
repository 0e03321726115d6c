namespace DataModel
{
    /// <summary>
    /// Support conditions of a node or edge: fixed vertical displacement (Dw) and fixed rotations
    /// (Ru, Rv). Each flag raises PropertyChanged under its own name.
    /// </summary>
    public class Lager : Model
    {
        public bool Dw
        {
            get { return mDw; }
            set
            {
                if (mDw != value)
                {
                    mDw = value;
                    OnPropertyChanged("Dw", value);
                }
            }
        }
        public bool Ru
        {
            get { return mRu; }
            set
            {
                if (mRu != value)
                {
                    mRu = value;
                    OnPropertyChanged("Ru", value);
                }
            }
        }
        public bool Rv
        {
            get { return mRv; }
            set
            {
                if (mRv != value)
                {
                    mRv = value;
                    OnPropertyChanged("Rv", value);
                }
            }
        }

        /// <summary>
        /// True as soon as any one of the three flags is set.
        /// </summary>
        public bool HasBearing { get { return mDw || mRu || mRv; } }

        private bool mDw;
        private bool mRu;
        private bool mRv;
    }
}
