namespace MelviBex {
    
    
    partial class LorsaZoAddin {
        /// <summary>
        /// Set in Initialize from the host; the startup handler passes it to the plug-in's
        /// constructor, so it must be assigned before Startup fires.
        /// </summary>
        internal Microsoft.Office.Interop.Word.Application Application;
        
        #region Fields
        private Microsoft.Office.Tools.CustomTaskPaneCollection customTaskPanes;
        private Microsoft.Office.Tools.SmartTagCollection vstoSmartTags;
        #endregion
        
        #region Properties
        /// <summary>
        /// <para type="description">
        /// Gets the collection of custom task panes for the host window. Use the collection returned by the CustomTaskPanes property to create, manage, and remove custom task panes in the host window. For documents and workbooks, custom task panes are available only when editing the document or workbook.
        /// </para>
        /// <para type="description">
        /// The host window is the window where the managed add-in is running. The managed add-in can retrieve the host window by using the Window property.
        /// </para>
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes {
            get {
                return this.customTaskPanes;
            }
            private set {
                // Once a collection exists it is never replaced: it is emptied and refilled from
                // the new value between BeginInit and EndInit, so holders of the old reference see
                // the new panes. A null value only empties it.
                if ((this.customTaskPanes != null)) {
                    ((System.ComponentModel.ISupportInitialize)(this.customTaskPanes)).BeginInit();
                    this.customTaskPanes.RemoveAll();
                    if ((value != null)) {
                        value.CopyTo(this.customTaskPanes, Globals.Factory);
                    }
                    ((System.ComponentModel.ISupportInitialize)(this.customTaskPanes)).EndInit();
                }
                else {
                    // The first assignment, made by InitializeControls, keeps the given instance.
                    this.customTaskPanes = value;
                }
            }
        }
        
        /// <summary>
        /// <para type="description">
        /// Gets the Smart Tag actions that are available in the host application for this managed add-in.
        /// </para>
        /// </summary>
        public Microsoft.Office.Tools.SmartTagCollection VstoSmartTags {
            get {
                return this.vstoSmartTags;
            }
            private set {
                // Same rule as CustomTaskPanes: the existing collection is kept, emptied and
                // refilled.
                if ((this.vstoSmartTags != null)) {
                    ((System.ComponentModel.ISupportInitialize)(this.vstoSmartTags)).BeginInit();
                    this.vstoSmartTags.RemoveAll();
                    if ((value != null)) {
                        value.CopyTo(this.vstoSmartTags, Globals.Factory);
                    }
                    ((System.ComponentModel.ISupportInitialize)(this.vstoSmartTags)).EndInit();
                }
                else {
                    this.vstoSmartTags = value;
                }
            }
        }
        #endregion
    }
}
