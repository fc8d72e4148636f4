using DraveZo.SBSDK;
using System;

namespace SolviTro
{
    internal class LastContactData
    {
        /// <summary>
        /// Set to the time of construction, in local time.
        /// </summary>
        internal DateTime Timestamp = DateTime.Now;
        internal InputType InputType;
        internal bool PendingUpdate = false;
    }
}
