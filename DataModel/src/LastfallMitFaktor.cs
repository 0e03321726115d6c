namespace DataModel
{
    /// <summary>
    /// One load case in a combination with its partial safety factor.
    /// </summary>
    public class LastfallMitFaktor : Model
    {
        public Lastfall CurrentLastfall
        {
            get { return mCurrentLastfall; }
            set
            {
                if (mCurrentLastfall != value)
                {
                    mCurrentLastfall = value;
                    OnPropertyChanged("CurrentLastfall", value);
                }
            }
        }
        /// <summary>
        /// Until a factor is set: 1.35 for a permanent load case, 1.5 for any other.
        /// </summary>
        public double Sicherheitsfaktor
        {
            get { return mSicherheitsfaktor ?? (CurrentLastfall != null && CurrentLastfall.LastfallArt != LastfallArten.Ständige_Last ? 1.5 : 1.35); }
            set
            {
                if (mSicherheitsfaktor != value)
                {
                    mSicherheitsfaktor = value;
                    OnPropertyChanged("Sicherheitsfaktor", value);
                }
            }
        }

        private Lastfall mCurrentLastfall;
        private double? mSicherheitsfaktor;
    }
}
