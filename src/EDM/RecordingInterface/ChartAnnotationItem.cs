/*
 * Extends AnnotationItem with chart placement data: a view type, a first/last index range, a
 * marker-valid flag, a frame index and a pane index for Bode plots. Every constructor only
 * forwards to the base class. The overloads without an annotated item pass null for it.
 */
using System;

namespace EDM.RecordingInterface
{
    [Serializable]
    public class ChartAnnotationItem:AnnotationItem
    {
        /// <summary>
        /// Initialized to a new instance, so ViewType is non-null until a caller assigns null.
        /// </summary>
        private ChartAnnoViewType viewType = new ChartAnnoViewType();

        public ChartAnnoViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }
        private long lastIndex;

        public long LastIndex
        {
            get { return lastIndex; }
            set { lastIndex = value; }
        }
        private long firstIndex;

        public long FirstIndex
        {
            get { return firstIndex; }
            set { firstIndex = value; }
        }

        private bool isMarkerValid;

        public bool IsMarkerValid
        {
            get { return isMarkerValid; }
            set { isMarkerValid = value; }
        }

        private int frameIndex = 0;

        public int FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }

        /// <summary>
        /// Leaves every chart field at its initializer value: indices 0, flag false, pane index -1.
        /// </summary>
        public ChartAnnotationItem():base()
        {
        }

        public ChartAnnotationItem(AnnotationType type, object annotationedItem)
            : base(type, annotationedItem)
        { }

        public ChartAnnotationItem(AnnotationType type, object annotationedItem, string name, string description, string location, string identity)
            : base(type, annotationedItem, name, description, location, identity)
        { }

        public ChartAnnotationItem(AnnotationType type)
            : base(type, null)
        { }

        public ChartAnnotationItem(AnnotationType type, string name, string description, string location, string identity)
            : base(type, null, name, description, location, identity)
        { }

        /// <summary>
        /// Starts at -1 rather than 0, so an item whose pane was never set does not read as the
        /// first pane.
        /// </summary>
        private int _PaneIndex = -1;
        public int BodePlotPaneIndex
        {
            get { return _PaneIndex; }
            set { _PaneIndex = value; }
        }
    }
}
