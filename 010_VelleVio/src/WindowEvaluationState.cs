namespace VelleVio
{
    #region Imports

    using System;
    using System.Linq;
    using System.Windows;

    #endregion

    /// <summary>
    /// Holds the tracked state of one window; the handle is its identity.
    /// </summary>
    public class WindowEvaluationState
    {
        /// <summary>
        /// Window handle
        /// </summary>
        public IntPtr hWnd;

        /// <summary>
        /// True if the window is accepted
        /// </summary>
        public bool isAccepted;

        /// <summary>
        /// True if the window is not accepted and is explictitly rejected
        /// </summary>
        public bool isExcluded;

        /// <summary>
        /// Indicates whether the window is a "privileged" window
        /// </summary>
        public bool isPrivileged;

        /// <summary>
        /// Indicates whether the window still exists, computed during each search
        /// </summary>
        public bool bExistsThisPass;

        /// <summary>
        /// Indicates whether the window was accepted despite being smaller than the minimum size
        /// </summary>
        public bool bIgnoreMinimumSize;

        /// <summary>
        /// Number of consecutive times the window was found to be invisible
        /// </summary>
        public int wasInvisibleCount;

        /// <summary>
        /// Indicates whether the window found is a NotebookWin window
        /// </summary>
        public bool bIsNotebookWindow;

        /// <summary>
        /// Indicates whether the window found is a MP window
        /// </summary>
        public bool bIsMPWindow;

        /// <summary>
        /// Indicates whether the window found is an orient window
        /// </summary>
        public bool bIsOrientWindow;

		/// <summary>
		/// Indicates whether the window found is a PPT full screen window
		/// </summary>
		public bool bIsPPTFullScreenWindow;

        /// <summary>
        /// Indicates if this window is safe from removal for the specified duration
        /// </summary>
        public bool bSafeFromRemoval;
        /// <summary>
        /// Meaningful only while bSafeFromRemoval is set; SetSafeFromRemoval writes the deadline
        /// before raising the flag.
        /// </summary>
        public DateTime eligibleForRemovalTime;

        #region Public Methods

        /// <summary>
        /// Sets the removal deadline from the local clock; with the default, a window marked at
        /// 10:00:00.000 becomes eligible at 10:00:00.500.
        /// </summary>
        public void SetSafeFromRemoval(long durationMs = 500)
        {
            this.eligibleForRemovalTime = DateTime.Now.AddMilliseconds(durationMs);
            this.bSafeFromRemoval = true;
        }

        /// <summary>
        /// Equality rests on the window handle alone, so two states for the same window compare
        /// equal even when their flags differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is WindowEvaluationState))
            {
                return false;
            }

            return this.hWnd.Equals((obj as WindowEvaluationState).hWnd);
        }

        /// <summary>
        /// Hashes only the handle, matching Equals, so a HashSet or Dictionary keeps at most one
        /// state per window whatever its flags say.
        /// </summary>
        public override int GetHashCode()
        {
            return this.hWnd.GetHashCode();
        }

        #endregion
    }
}
