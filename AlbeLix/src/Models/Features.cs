namespace AlbeLix.Models
{
    /// <summary>
    /// Flag set for an app edition; holds only value types, so a memberwise clone is a full copy.
    /// </summary>
    public class Features
    {
        public bool LiteRegistration { get; set; }

        public bool TipScreen { get; set; }

        public bool Advertisements { get; set; }

        public bool Expires { get; set; }

        public bool UseOptionalRegistration { get; set; }

        public bool CobiRegistration { get; set; }

        public Features DeepCopy()
        {
            return (Features) this.MemberwiseClone();
        }
    }
}
