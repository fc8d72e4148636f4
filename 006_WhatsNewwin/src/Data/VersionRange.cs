using System;

namespace WhatsNew.win.Data
{
    public class VersionRange
    {
        public Version min { get; set; }
        public Version max { get; set; }

        public Version ZeroVersion
        {
            get
            {
                return new Version();
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and max 0.0 or no max means no upper bound. With min 10.0 and max 0.0,
        /// version 9.9 fails and 10.0 and anything higher pass.
        /// </summary>
        public bool Matches(Version v)
        {
            if (v < this.min) return false;
            if (max == null || max == ZeroVersion) return true;
            if (v > max) return false;
            return true;
        }
    }
}
