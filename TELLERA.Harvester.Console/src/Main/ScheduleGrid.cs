namespace TELLERA.Harvester.Console.Main {
    using System;

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using TELLERA.Utils.Collections;

    /// <summary>
    /// Represents a schedule—with days of the week along one axis and 
    /// hours of the day along another—that can be toggled.
    /// </summary>
    public class ScheduleGrid : Control {
        /// <summary>
        /// Defines the intial width in device-independent units.
        /// </summary>
        private const int DefaultWidth = 600;

        /// <summary>
        /// Defines the initial height in device-independent units.
        /// </summary>
        private const int DefaultHeight = 225;

        /// <summary>
        /// Provides data around a schedule selection.
        /// </summary>
        private class SelectionState {
            /// <summary>
            /// Gets a value indicating whether a selection is in progress.
            /// </summary>
            public bool IsSelecting {
                get { return isSelecting; }
            }

            /// <summary>
            /// Gets the type of grid element that started the selection or 
            /// ScheduleGridElementType.None.
            /// </summary>
            public ScheduleGridElementType SelectionType {
                get { return selectionType; }
            }

            /// <summary>
            /// Gets the point where the selection started.
            /// </summary>
            public PointF StartPoint {
                get { return startPoint; }
            }

            /// <summary>
            /// Gets the data that represents the selection in the process of being made.
            /// </summary>
            public ScheduleGridData SelectionData {
                get { return selectionData; }
            }

            /// <summary>
            /// Gets a value indicating whether the selection is toggling elements to true or false.
            /// </summary>
            public bool SelectionValue {
                get { return selectionValue; }
            }

            /// <summary>
            /// Starts a selection with the given information.
            /// </summary>
            /// <param name="selectionType">The type of element that initiated the selection.</param>
            /// <param name="data">The unmodified schedule data.</param>
            /// <param name="startPoint">The point at which the selection starts.</param>
            /// <param name="selectionValue">A value indicating the toggle result of the selection operation.</param>
            public void StartSelection(ScheduleGridElementType selectionType, ScheduleGridData data, PointF startPoint, bool selectionValue) {
                isSelecting = true;
                this.selectionType = selectionType;
                // The existing SelectionData instance is filled in place rather than replaced, so
                // the one object made in the constructor stays the preview buffer for the life of
                // the grid.
                this.selectionData.CopyFrom(data);
                this.startPoint = startPoint;
                this.selectionValue = selectionValue;
            }

            /// <summary>
            /// Completes the currently in-progress selection, enabling data to persist 
            /// between invocations of StartSelection.
            /// </summary>
            /// <remarks>
            /// This method preserves the current selection data to enable the calling context 
            /// to copy selection data to the schedule-backing data. A call to StartSelesection 
            /// resets all data for a new selection context.
            /// </remarks>
            public void EndSelection() {
                // SelectionData is left untouched here so the caller can still copy it into the
                // schedule after the selection ends.
                ResetSelectionState();
            }

            /// <summary>
            /// Creates a new instance of the SelectionState class.
            /// </summary>
            public SelectionState() {
                this.selectionData = new ScheduleGridData();
                ResetSelectionState();
            }

            /// <summary>
            /// Resets the selection state for a new selection operation.
            /// </summary>
            private void ResetSelectionState() {
                isSelecting = false;
                selectionType = ScheduleGridElementType.None;
                selectionValue = false;
                startPoint = PointF.Empty;
            }

            private bool isSelecting;
            private ScheduleGridElementType selectionType;
            private bool selectionValue;
            private PointF startPoint;
            private ScheduleGridData selectionData;
        }

        /// <summary>
        /// Provides the logic to layout, draw, and handle interaction with schedule elements.
        /// </summary>
        private class ScheduleGridManager {
            /// <summary>
            /// Initializes a new instance of the ScheduleManager class.
            /// </summary>
            /// <param name="grid"></param>
            public ScheduleGridManager(ScheduleGrid grid) {
                this.grid = grid;
                this.grid.Resize += HandleScheduleGridResize;
                this.grid.FontChanged += HandleScheduleGridFontChanged;

                allHours = new ScheduleGridAllHoursElement(this);
                amLabel = new ScheduleGridMeridiemLabelElement(this, AmLabel);
                pmLabel = new ScheduleGridMeridiemLabelElement(this, PmLabel);

                dayLabels = new ScheduleGridDayLabelElement[7];
                // Days are cast from 0–6, so row 0 is DayOfWeek.Sunday. Cell rows and the day
                // labels use the same ordering.
                for (int i = 0; i < 7; ++i) {
                    dayLabels[i] = new ScheduleGridDayLabelElement(this, (DayOfWeek)i);
                }

                hourLabels = new ScheduleGridHourLabelElement[24];
                for (int i = 0; i < 24; ++i) {
                    hourLabels[i] = new ScheduleGridHourLabelElement(this, i);
                }

                cells = new ScheduleGridCellElement[7, 24];
                for (int day = 0; day < 7; ++day) {
                    for (int hour = 0; hour < 24; ++hour) {
                        cells[day, hour] = new ScheduleGridCellElement(this, (DayOfWeek)day, hour);
                    }
                }

                Layout();
            }

            /// <summary>
            /// Gets the schedule grid this manager is servicing.
            /// </summary>
            public ScheduleGrid Context {
                get { return grid; }
            }

            /// <summary>
            /// Draws as many elements that intersect with the bounds.
            /// </summary>
            /// <param name="g">The context to draw within.</param>
            /// <param name="bounds">The bounds to perform draw operations within.</param>
            public void Draw(Graphics g, RectangleF bounds) {
                // Draw order matters: the cell background is filled before the grid lines, and the
                // set cells are drawn last. Set cells are filled only within their padded inner
                // bounds, so the grid lines between them stay visible.
                DrawElement(g, bounds, amLabel);
                DrawElement(g, bounds, pmLabel);
                DrawElements(g, bounds, dayLabels);
                DrawElements(g, bounds, hourLabels);

                DrawCellsBackground(g, bounds);
                DrawCellsGrid(g, bounds);

                DrawElements(g, bounds, Algorithms.Adapt<ScheduleGridCellElement>(cells));
            }

            /// <summary>
            /// Draws the element if the bounds represent an intersecting region.
            /// </summary>
            /// <param name="g">The graphics context to rasterize the element within.</param>
            /// <param name="bounds">The bounds to perform draw operations within.</param>
            /// <param name="element">The element to rasterize.</param>
            private static void DrawElement(Graphics g, RectangleF bounds, ScheduleGridElement element) {
                if (bounds.IntersectsWith(element.Bounds)) {
                    element.Draw(g);
                }
            }

            /// <summary>
            /// Draws the elements that intersect with the bounds.
            /// </summary>
            /// <param name="g">The graphics context to rasterize the element within.</param>
            /// <param name="bounds">The bounds to perform draw operations within.</param>
            /// <param name="elements">The elements to rasterize.</param>
            private static void DrawElements<TElement>(Graphics g, RectangleF bounds, IEnumerable<TElement> elements) where TElement : ScheduleGridElement {
                foreach (TElement element in elements) {
                    DrawElement(g, bounds, element);
                }
            }

            /// <summary>
            /// Draws the background for the schedule cells.
            /// </summary>
            /// <param name="g">The graphics context to rasterize the elements within.</param>
            /// <param name="bounds">The bounds to perform draw operations within.</param>
            private void DrawCellsBackground(Graphics g, RectangleF bounds) {
                if (bounds.IntersectsWith(cellsBounds)) {
                    using (Brush b = new SolidBrush(grid.CellBackColor)) {
                        g.FillRectangle(b, cellsBounds);
                    }
                }
            }

            /// <summary>
            /// Draws the grid for the schedule cells.
            /// </summary>
            /// <param name="g">The graphics context to rasterize the elements within.</param>
            /// <param name="bounds">The bounds to perform draw operations within.</param>
            private void DrawCellsGrid(Graphics g, RectangleF bounds) {
                if (bounds.IntersectsWith(cellsBounds)) {
                    using (Pen gridPen = new Pen(grid.GridColor)) {
                        // The grid lines use the same width/24 and height/7 steps as the layout,
                        // so they fall on the cell edges. The loops run 25 and 8 times to draw
                        // both outer borders.
                        float colWidth = cellsBounds.Width / 24;
                        float colX = cellsBounds.X;
                        for (int i = 0; i <= 24; ++i) {
                            g.DrawLine(gridPen, colX, cellsBounds.Top, colX, cellsBounds.Bottom);
                            // At hour 12 the vertical line is drawn a second time, upward into the
                            // header, to split the AM and PM labels. The segment runs from the top
                            // of the cells to the bottom of the AM label, so it covers the
                            // hour-label row between them.
                            if (i == MeridiemDividerIndex) {
                                g.DrawLine(gridPen, colX, cellsBounds.Top, colX, amLabel.Bounds.Bottom);
                            }

                            colX += colWidth;
                        }

                        float rowHeight = cellsBounds.Height / 7;
                        float rowY = cellsBounds.Y;
                        for (int i = 0; i <= 7; ++i) {
                            g.DrawLine(gridPen, cellsBounds.Left, rowY, cellsBounds.Right, rowY);

                            rowY += rowHeight;
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the element at the specified location.
            /// </summary>
            /// <remarks>
            /// This method potentially returns a non-valid element! This method merely selects an element 
            /// based upon point-within-bounds algorithms.
            /// </remarks>
            /// <param name="pt">The location to test.</param>
            /// <returns>The element at the location of null pointer.</returns>
            public ScheduleGridElement GetElementAt(PointF pt) {
                ScheduleGridElement element;

                // Hit tests run in a fixed order: the corner first, then the AM/PM labels, day
                // labels, hour labels and finally cells. The first match wins. Points outside
                // every element, such as the strip left by the minus-one in the layout, return
                // null.
                if (allHours.Bounds.Contains(pt)) {
                    element = allHours;
                } else {
                    element = GetMeridiemLabelAt(pt);
                    if (element == null) {
                        element = GetDayLabelAt(pt);
                        if (element == null) {
                            element = GetHourLabelAt(pt);
                            if (element == null) {
                                element = GetCellAt(pt);
                            }
                        }
                    }
                }

                return element;
            }

            /// <summary>
            /// Gets the meridiem label that contains the given location.
            /// </summary>
            /// <param name="pt">The location to test.</param>
            /// <returns>The meridiem element at the location or null pointer.</returns>
            public ScheduleGridMeridiemLabelElement GetMeridiemLabelAt(PointF pt) {
                ScheduleGridMeridiemLabelElement element = null;
                RectangleF amBounds = amLabel.Bounds;
                if (amBounds.Contains(pt)) {
                    element = amLabel;
                } else if (pmLabel.Bounds.Contains(pt)) {
                    element = pmLabel;
                }

                return element;
            }

            /// <summary>
            /// Gets the day label that contains the given location.
            /// </summary>
            /// <param name="pt">The location to test.</param>
            /// <returns>The day element at the location or null pointer.</returns>
            public ScheduleGridDayLabelElement GetDayLabelAt(PointF pt) {
                return GetElementAt(dayLabels, pt);
            }

            /// <summary>
            /// Gets the hour label that contains the given location.
            /// </summary>
            /// <param name="pt">The location to test.</param>
            /// <returns>The hour element at the location or null pointer.</returns>
            public ScheduleGridHourLabelElement GetHourLabelAt(PointF pt) {
                return GetElementAt(hourLabels, pt);
            }

            /// <summary>
            /// Gets the cell that contains the given location.
            /// </summary>
            /// <param name="pt">The location to test.</param>
            /// <returns>The cell element at the location or null pointer.</returns>
            public ScheduleGridCellElement GetCellAt(PointF pt) {
                return GetElementAt(Algorithms.Adapt<ScheduleGridCellElement>(cells), pt);
            }

            /// <summary>
            /// Generic element discovery.
            /// </summary>
            /// <param name="elements">The elements to search.</param>
            /// <param name="pt">The location to test.</param>
            /// <returns>The bounds check passing element or null pointer.</returns>
            private static TElement GetElementAt<TElement>(IEnumerable<TElement> elements, PointF pt) where TElement : ScheduleGridElement {
                return Algorithms.Find(elements, (TElement element) => {
                    return element.Bounds.Contains(pt);
                });
            }

            /// <summary>
            /// Gets the ScheduleGridCellElement at the specified day and hour.
            /// </summary>
            /// <param name="day">The day index to lookup.</param>
            /// <param name="hour">The hour index to lookup.</param>
            /// <returns>
            /// Returns the ScheduleGridCellElement matching the data information or null pointer.
            /// </returns>
            public ScheduleGridCellElement GetCell(DayOfWeek day, int hour) {
                // This is a linear search over all 168 cells for a day and hour. An hour outside
                // 0–23 or a day with no cell returns null.
                IEnumerable<ScheduleGridCellElement> elements = Algorithms.Adapt<ScheduleGridCellElement>(cells);
                return Algorithms.Find(elements, (ScheduleGridCellElement element) => {
                    return element.Day == day && element.Hour == hour;
                });
            }

            /// <summary>
            /// Gets the collection of schedule cell elements that intersect with the given bounds.
            /// </summary>
            /// <param name="bounds">The bounds to test for intersections.</param>
            /// <returns>
            /// Returns a collection of ScheduleGridCellElement objects that intersect 
            /// the bounds or an empty collection.
            /// </returns>
            public IEnumerable<ScheduleGridCellElement> GetCells(RectangleF bounds) {
                return GetElements(Algorithms.Adapt<ScheduleGridCellElement>(cells), bounds);
            }

            /// <summary>
            /// Gets the collection of schedule hour label elements that intersect with the given bounds.
            /// </summary>
            /// <param name="bounds">The bounds to test for intersections.</param>
            /// <returns>
            /// Returns a collection of ScheduleGridHourLabelElement objects that intersect 
            /// the bounds or an empty collection.
            /// </returns>
            public IEnumerable<ScheduleGridHourLabelElement> GetHourLabels(RectangleF bounds) {
                return GetElements(hourLabels, bounds);
            }

            /// <summary>
            /// Gets the collection of schedule day label elements that intersect with the given bounds.
            /// </summary>
            /// <param name="bounds">The bounds to test for intersections.</param>
            /// <returns>
            /// Returns a collection of ScheduleGridDayLabelElement objects that intersect 
            /// the bounds or an empty collection.
            /// </returns>
            public IEnumerable<ScheduleGridDayLabelElement> GetDayLabels(RectangleF bounds) {
                return GetElements(dayLabels, bounds);
            }

            /// <summary>
            /// Generically gets a collection of elements that intersect with the given bounds.
            /// </summary>
            /// <param name="elements">The elements to perform the intersection test within.</param>
            /// <param name="bounds">The bounds to test for intersections.</param>
            /// <returns>
            /// Returns a collection of TElement objects that intersect 
            /// the bounds or an empty collection.
            /// </returns>
            private static IEnumerable<TElement> GetElements<TElement>(IEnumerable<TElement> elements, RectangleF bounds) where TElement : ScheduleGridElement {
                return Algorithms.FindAll(elements, (TElement element) => {
                    return bounds.IntersectsWith(element.Bounds);
                });
            }

            /// <summary>
            /// Responds to schedule grid resize events.
            /// </summary>
            /// <param name="sender">The object that generated the event.</param>
            /// <param name="e">The parameters of the event.</param>
            private void HandleScheduleGridResize(object sender, EventArgs e) {
                Layout();
            }

            /// <summary>
            /// Responds to schedule grid font changed events.
            /// </summary>
            /// <param name="sender">The object that generated the event.</param>
            /// <param name="e">The parameters of the event.</param>
            private void HandleScheduleGridFontChanged(object sender, EventArgs e) {
                Layout();
            }

            /// <summary>
            /// Performs the element layout operations.
            /// </summary>
            private void Layout() {
                // Widths and heights come from the measured label text: the first column is as
                // wide as the widest day name and each header row as tall as the tallest hour
                // label, each plus 2 units of padding on both sides. Because of this, a font
                // change has to run the layout again.
                float colWidth = FindLargestDayLabelWidth();
                colWidth += ElementPadding * 2;

                float rowHeight = FindLargestHourLabelHeight();
                rowHeight += ElementPadding * 2;

                float bulkWidth = colWidth;
                // The corner AllHours element spans both header rows, the AM/PM row and the
                // hour-number row, so it is one column wide and two rows tall.
                float bulkHeight = rowHeight * 2;
                allHours.Bounds = new RectangleF(0, 0, bulkWidth, bulkHeight);

                // One unit is subtracted from the width and height before dividing so the closing
                // grid line on the right and bottom edges stays inside the client area. For
                // example, with a width of 600 and a first column 70 wide, each half is
                // (600-70-1)/2 = 264.5 and each cell is 529/24 ≈ 22.04.
                float halfAreaWidth = (grid.Size.Width - bulkWidth - 1) / 2;
                amLabel.Bounds = new RectangleF(bulkWidth, 0, halfAreaWidth, rowHeight);
                pmLabel.Bounds = new RectangleF(bulkWidth + halfAreaWidth, 0, halfAreaWidth, rowHeight);

                // If the control is smaller than the header band, the result goes negative and the
                // cells get negative sizes. Nothing clamps this value.
                float cellHeight = (grid.Size.Height - bulkHeight - 1) / 7;
                float cellWidth = (grid.Size.Width - bulkWidth - 1) / 24;

                float x = bulkWidth;
                for (int hlIndex = 0; hlIndex < 24; ++hlIndex) {
                    RectangleF labelBounds = new RectangleF(x, rowHeight, cellWidth, rowHeight);
                    hourLabels[hlIndex].Bounds = labelBounds;

                    x += cellWidth;
                }

                float y = bulkHeight;
                for (int dlIndex = 0; dlIndex < 7; ++dlIndex) {
                    RectangleF labelBounds = new RectangleF(0, y, colWidth, cellHeight);
                    dayLabels[dlIndex].Bounds = labelBounds;

                    y += cellHeight;
                }

                for (int day = 0; day < 7; ++day) {
                    for (int hour = 0; hour < 24; ++hour) {
                        float cellX = bulkWidth + hour * cellWidth;
                        float cellY = bulkHeight + day * cellHeight;
                        RectangleF cellBounds = new RectangleF(cellX, cellY, cellWidth, cellHeight);

                        cells[day, hour].Bounds = cellBounds;
                    }
                }

                // The cell block bounds are taken from the last cell so they match exactly the sum
                // of cell sizes used above. Painting and clipping tests use this rectangle.
                RectangleF lastElementBounds = cells[6, 23].Bounds;
                cellsBounds = new RectangleF(bulkWidth, bulkHeight, lastElementBounds.Right - bulkWidth, lastElementBounds.Bottom - bulkHeight);
            }

            /// <summary>
            /// Finds the width of the largest day label element.
            /// </summary>
            /// <returns>A floating-point value that represents the width of the day label.</returns>
            private float FindLargestDayLabelWidth() {
                float largestLabelWidth = 0;
                foreach (ScheduleGridLabelElement element in dayLabels) {
                    Size labelSize = element.MeasureLabel();
                    if (labelSize.Width > largestLabelWidth) {
                        largestLabelWidth = labelSize.Width;
                    }
                }

                return largestLabelWidth;
            }

            /// <summary>
            /// Finds the height of the largest hour label element.
            /// </summary>
            /// <returns>A floating-point value that represents the height of the hour label.</returns>
            private float FindLargestHourLabelHeight() {
                float largestLabelHeight = 0;
                foreach (ScheduleGridLabelElement element in hourLabels) {
                    Size labelSize = element.MeasureLabel();
                    if (labelSize.Height > largestLabelHeight) {
                        largestLabelHeight = labelSize.Height;
                    }
                }

                return largestLabelHeight;
            }

            private const string AmLabel = "AM";
            private const string PmLabel = "PM";
            private const int MeridiemDividerIndex = 12;

            internal const float ElementPadding = 2;

            private ScheduleGrid grid;

            private RectangleF cellsBounds;
            private ScheduleGridAllHoursElement allHours;
            private ScheduleGridMeridiemLabelElement amLabel;
            private ScheduleGridMeridiemLabelElement pmLabel;
            private ScheduleGridDayLabelElement[] dayLabels;
            private ScheduleGridHourLabelElement[] hourLabels;
            private ScheduleGridCellElement[,] cells;
        }

        /// <summary>
        /// Defines the types of elements that make up a schedule.
        /// </summary>
        private enum ScheduleGridElementType {
            None,
            AllHours,
            MeridiemLabel,
            DayLabel,
            HourLabel,
            Cell
        }

        /// <summary>
        /// Provides basic element behavior.
        /// </summary>
        private abstract class ScheduleGridElement {
            /// <summary>
            /// Gets or sets the bounds of the element.
            /// </summary>
            public RectangleF Bounds {
                get { return bounds; }
                set {
                    bounds = value;
                    // The inner bounds are recalculated every time Bounds is set, so InnerBounds
                    // always stays 2 units inside Bounds on every side. An element smaller than 4
                    // units ends up with a negative inner size.
                    innerBounds = RectangleF.Inflate(bounds, -ScheduleGridManager.ElementPadding, -ScheduleGridManager.ElementPadding);
                }
            }

            /// <summary>
            /// Gets the manager that created the element.
            /// </summary>
            public ScheduleGridManager Manager {
                get { return manager; }
            }

            /// <summary>
            /// Gets the type of schedule grid element.
            /// </summary>
            public ScheduleGridElementType Type {
                get { return type; }
            }

            /// <summary>
            /// Gets the bounds of the element inset by a value calculated to match padding.
            /// </summary>
            protected RectangleF InnerBounds {
                get { return innerBounds; }
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public abstract void Draw(Graphics g);

            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="type">The type of schedule element.</param>
            protected ScheduleGridElement(ScheduleGridManager manager, ScheduleGridElementType type) {
                bounds = RectangleF.Empty;
                this.manager = manager;
                this.type = type;
            }

            RectangleF bounds;
            RectangleF innerBounds;
            ScheduleGridManager manager;
            ScheduleGridElementType type;
        }

        /// <summary>
        /// Represents an element that toggles all blocks in a schedule.
        /// </summary>
        private class ScheduleGridAllHoursElement : ScheduleGridElement {
            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            public ScheduleGridAllHoursElement(ScheduleGridManager manager) : base(manager, ScheduleGridElementType.AllHours) {
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public override void Draw(Graphics g) {
            }
        }

        /// <summary>
        /// Provides behavior concerning text labels.
        /// </summary>
        private abstract class ScheduleGridLabelElement : ScheduleGridElement {
            /// <summary>
            /// Gets the label to be displayed for this element.
            /// </summary>
            public string Label {
                get { return label; }
            }

            /// <summary>
            /// Initializes a new instance of the ScheduleGridLabelElement class.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="type">The type of schedule element.</param>
            /// <param name="label">The label to use when rendering the element.</param>
            protected ScheduleGridLabelElement(ScheduleGridManager manager, ScheduleGridElementType type, string label) : base(manager, type) {
                this.label = label;
            }

            /// <summary>
            /// Measures the bounds of the label used for rendering.
            /// </summary>
            /// <returns>The size of the label.</returns>
            public Size MeasureLabel() {
                return TextRenderer.MeasureText(label, this.Manager.Context.Font);
            }

            /// <summary>
            /// Gets the bounds of the element that represent the font rendered text.
            /// </summary>
            /// <returns>The bounds of the text rendered within the element.</returns>
            protected Rectangle GetTextRendererBounds() {
                RectangleF bounds = InnerBounds;
                // The float bounds are truncated to ints because TextRenderer takes an integer
                // Rectangle.
                return new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            }

            private string label;
        }

        /// <summary>
        /// Represents an element that displays a meridiem text representation.
        /// </summary>
        private class ScheduleGridMeridiemLabelElement : ScheduleGridLabelElement {
            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="label">The time of day modifier label.</param>
            public ScheduleGridMeridiemLabelElement(ScheduleGridManager manager, string label) : base(manager, ScheduleGridElementType.MeridiemLabel, label) {
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public override void Draw(Graphics g) {
                Rectangle bounds = GetTextRendererBounds();
                TextRenderer.DrawText(g, Label, Manager.Context.Font, bounds, Manager.Context.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Represents an element that displays a day of week text representation.
        /// </summary>
        /// <remarks>
        /// NOTE: This method assumes System.DayOfWeek is zero-based.
        /// </remarks>
        private class ScheduleGridDayLabelElement : ScheduleGridLabelElement {
            DayOfWeek day;

            /// <summary>
            /// Gets the day of the week representing this element.
            /// </summary>
            public DayOfWeek Day {
                get { return day; }
            }

            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="day">The day of the week this element represents.</param>
            public ScheduleGridDayLabelElement(ScheduleGridManager manager, DayOfWeek day) : base(manager, ScheduleGridElementType.DayLabel, GetLabel(day)) {
                this.day = day;
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public override void Draw(Graphics g) {
                Rectangle bounds = GetTextRendererBounds();
                TextRenderer.DrawText(g, Label, Manager.Context.Font, bounds, Manager.Context.ForeColor, TextFormatFlags.VerticalCenter);
            }

            /// <summary>
            /// Generates a day of week text representation.
            /// </summary>
            /// <param name="day">The day to generate a representation of.</param>
            /// <returns>Returns a string representing the day-of-week name.</returns>
            private static string GetLabel(DayOfWeek day) {
                // Day labels use the DayOfWeek enum names, which are English and not localized.
                // Their measured width sets the width of the first column.
                return Enum.GetName(typeof(DayOfWeek), day);
            }
        }

        /// <summary>
        /// Represents an element that displays an hour of day text representation.
        /// </summary>
        private class ScheduleGridHourLabelElement : ScheduleGridLabelElement {
            private const int MidnightHour = 0;
            private const int AdjustedMidnightHour = 12;
            private const int NoonHour = 12;

            private int hour;

            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="hour">The hour of the day this element represents.</param>
            public ScheduleGridHourLabelElement(ScheduleGridManager manager, int hour) : base(manager, ScheduleGridElementType.HourLabel, GetLabel(hour)) {
                this.hour = hour;
            }

            /// <summary>
            /// Gets the hour of the day representing this element.
            /// </summary>
            public int Hour {
                get { return hour; }
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public override void Draw(Graphics g) {
                Rectangle bounds = GetTextRendererBounds();
                TextRenderer.DrawText(g, Label, Manager.Context.Font, bounds, Manager.Context.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            /// <summary>
            /// Generates a hour-of-day text representation.
            /// </summary>
            /// <param name="hour">The hour to generate a representation of.</param>
            /// <returns>Returns a string representing the hour-of-day name.</returns>
            private static string GetLabel(int hour) {
                // This turns 24-hour values into 12-hour clock labels: 0 becomes "12", 1–12 stay
                // as they are, and 13–23 become "1"–"11". For example, 15 gives "3", and hours 0
                // and 12 both read "12".
                if (hour == MidnightHour) {
                    hour = AdjustedMidnightHour;
                } else if (hour > NoonHour) {
                    hour -= NoonHour;
                }

                return hour.ToString();
            }
        }

        /// <summary>
        /// Represents an element that displays a hour/day cell in the schedule.
        /// </summary>
        private class ScheduleGridCellElement : ScheduleGridElement {
            DayOfWeek day;
            int hour;

            /// <summary>
            /// Gets the day of the week this element represents.
            /// </summary>
            public DayOfWeek Day {
                get { return day; }
            }

            /// <summary>
            /// Gets the hour of day this element represents.
            /// </summary>
            public int Hour {
                get { return hour; }
            }

            /// <summary>
            /// Initializes a new instance of the element.
            /// </summary>
            /// <param name="manager">The manager that owns the element.</param>
            /// <param name="day">The day of the week this element represents.</param>
            /// <param name="hour">The hour of the day this element represents.</param>
            public ScheduleGridCellElement(ScheduleGridManager manager, DayOfWeek day, int hour) : base(manager, ScheduleGridElementType.Cell) {
                this.day = day;
                this.hour = hour;
            }

            /// <summary>
            /// Draws the element in the calling context.
            /// </summary>
            /// <param name="g">The graphics object to draw the element within.</param>
            public override void Draw(Graphics g) {
                if (Manager.Context.ViewData.GetData(day, hour)) {
                    using (Brush b = new SolidBrush(Manager.Context.CellForeColor)) {
                        g.FillRectangle(b, InnerBounds);
                    }
                }
            }
        }

        private static readonly Color DefaultCellBackColor = SystemColors.Window;
        private static readonly Color DefaultCellForeColor = SystemColors.Highlight;
        private static readonly Color DefaultGridColor = SystemColors.ControlDark;

        private static readonly Cursor CursorSelectDay = GetCursor(AppResources.SelectDay);
        private static readonly Cursor CursorSelectHour = GetCursor(AppResources.SelectHour);
        private static readonly Cursor CursorSelectAllHours = GetCursor(AppResources.SelectDayHour);
        private static readonly Cursor CursorCell = Cursors.Hand;

        private ScheduleGridManager m_manager;
        private SelectionState m_selectionState;
        private ScheduleGridData m_scheduleData;
        private ScheduleGridElementType m_cursorType;
        private Color m_cellBackColor;
        private Color m_cellForeColor;
        private Color m_gridColor;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ScheduleGrid() {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.StandardClick, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint, true);

            // The manager hooks Resize and FontChanged in its constructor and lays the elements
            // out straight away, so the elements have bounds before the first paint.
            this.m_manager = new ScheduleGridManager(this);
            this.m_selectionState = new SelectionState();
            this.m_scheduleData = new ScheduleGridData();
            this.m_scheduleData.DataChanged += this.HandleDataChanged;

            m_cursorType = ScheduleGridElementType.None;

            m_cellBackColor = DefaultCellBackColor;
            m_cellForeColor = DefaultCellForeColor;
            m_gridColor = DefaultGridColor;
        }

        /// <summary>
        /// Gets or sets the schedule data this control presents.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScheduleGridData ScheduleData {
            get {
                return m_scheduleData;
            }
            set {
                // Null is rejected because painting, clicking and dragging all read the schedule
                // without null checks.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }

                // Assigning the same instance does nothing. A different instance moves the
                // DataChanged handler over, so the old schedule no longer triggers repaints on
                // this control.
                if (m_scheduleData != value) {
                    m_scheduleData.DataChanged -= HandleDataChanged;
                    m_scheduleData = value;
                    m_scheduleData.DataChanged += HandleDataChanged;

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color for the cells.
        /// </summary>
        [Category("Appearance")]
        public Color CellBackColor {
            get {
                return m_cellBackColor;
            }
            set {
                if (!m_cellBackColor.Equals(value)) {
                    m_cellBackColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Determines whether the CellBackColor property should be persisted.
        /// </summary>
        /// <returns>True if the property should be persisted otherwise false.</returns>
        private bool ShouldSerializeCellBackColor() {
            return !this.m_cellBackColor.Equals(DefaultCellBackColor);
        }

        /// <summary>
        /// Resets the CellBackColor property to its default value.
        /// </summary>
        private void ResetCellBackColor() {
            this.m_cellBackColor = DefaultCellBackColor;
        }

        /// <summary>
        /// Gets or sets the foreground color for positive cells.
        /// </summary>
        [Category("Appearance")]
        public Color CellForeColor {
            get {
                return m_cellForeColor;
            }
            set {
                if (!m_cellForeColor.Equals(value)) {
                    m_cellForeColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Determines whether the CellForeColor property should be persisted.
        /// </summary>
        /// <returns>True if the property should be persisted otherwise false.</returns>
        private bool ShouldSerializeCellForeColor() {
            return !this.m_cellForeColor.Equals(DefaultCellForeColor);
        }

        /// <summary>
        /// Resets the CellForeColor property to its default value.
        /// </summary>
        private void ResetCellForeColor() {
            this.m_cellForeColor = DefaultCellForeColor;
        }

        /// <summary>
        /// Gets or sets the color of the gridlines in the schedule.
        /// </summary>
        [Category("Appearance")]
        public Color GridColor {
            get {
                return m_gridColor;
            }
            set {
                if (!m_gridColor.Equals(value)) {
                    m_gridColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Determines whether the GridColor property should be persisted.
        /// </summary>
        /// <returns>True if the property should be persisted otherwise false.</returns>
        private bool ShouldSerializeGridColor() {
            return !this.m_gridColor.Equals(DefaultGridColor);
        }

        /// <summary>
        /// Resets the GridColor property to its default value.
        /// </summary>
        private void ResetGridColor() {
            this.m_gridColor = DefaultGridColor;
        }

        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string Text {
            get {
                return base.Text;
            }
            set {
                base.Text = value;
            }
        }

        /// <summary>
        /// Gets the data the control is displaying (the temporary selection data or the 
        /// schedule data).
        /// </summary>
        private ScheduleGridData ViewData {
            get {
                // While a drag is in progress, the control paints the preview copy, so the shared
                // schedule is not changed until the mouse is released.
                return m_selectionState.IsSelecting ? m_selectionState.SelectionData : m_scheduleData;
            }
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize {
            get {
                return new Size(DefaultWidth, DefaultHeight);
            }
        }

        /// <summary>
        /// Refreshes the control such that it is repainted on screen.
        /// </summary>
        /// <param name="e">The parameters of the event.</param>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            if (Enabled) {
                RectangleF clipBounds = e.ClipRectangle;
                RectangleF bounds = new RectangleF(clipBounds.X, e.ClipRectangle.Y, e.ClipRectangle.Width, e.ClipRectangle.Height);
                this.m_manager.Draw(e.Graphics, bounds);
            } else {
                // When the control is disabled, the grid is drawn in full into an offscreen
                // bitmap, and that bitmap is painted greyed out with
                // ControlPaint.DrawImageDisabled. Each disabled paint therefore redraws the entire
                // control, whatever the clip rectangle.
                using (Bitmap bitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb)) {
                    using (Graphics g = Graphics.FromImage(bitmap)) {
                        RectangleF bounds = new RectangleF(0, 0, Width, Height);
                        this.m_manager.Draw(g, bounds);
                        ControlPaint.DrawImageDisabled(e.Graphics, bitmap, 0, 0, this.BackColor);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to mouse movement over the control.
        /// </summary>
        /// <param name="e">The parameters of the event.</param>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            PointF mousePoint = e.Location;
            // A drag begins on the first move with the left button held, not on mouse down. The
            // start point is therefore where that first move event lands, which can be a few
            // pixels from where the button went down.
            if (!m_selectionState.IsSelecting && (e.Button == MouseButtons.Left)) {
                StartSelection(mousePoint);
            } else if (m_selectionState.IsSelecting) {
                UpdateSelection(mousePoint);
                Invalidate();
            } else {
                UpdateElementCursor(mousePoint);
            }
        }

        /// <summary>
        /// Handles the release of a pointer device over the control.
        /// </summary>
        /// <param name="e">The parameters of the event.</param>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);

            // A press followed by any movement ends as a drag and is never also handled as a
            // click. A press and release with no movement falls through to HandleClick.
            if (m_selectionState.IsSelecting) {
                m_selectionState.EndSelection();
                // The copy comes after EndSelection: EndSelection clears only the flags, type,
                // value and start point, not SelectionData, so the finished preview is still there
                // to commit. Once IsSelecting is false, ViewData points back at the schedule,
                // which now holds the same values.
                m_scheduleData.CopyFrom(m_selectionState.SelectionData);
            } else if (e.Button == MouseButtons.Left) {
                PointF mousePoint = e.Location;
                HandleClick(mousePoint);
            }
        }

        /// <summary>
        /// Handles clicking at a given point.
        /// </summary>
        /// <param name="pt">The location of the mouse.</param>
        private void HandleClick(PointF pt) {
            ScheduleGridElement element = m_manager.GetElementAt(pt);
            if (element != null) {
                switch (element.Type) {
                    case ScheduleGridElementType.AllHours:
                        HandleAllHoursClick();
                        break;
                    case ScheduleGridElementType.Cell:
                        HandleCellClick(element as ScheduleGridCellElement);
                        break;
                    case ScheduleGridElementType.DayLabel:
                        HandleDayLabelClick(element as ScheduleGridDayLabelElement);
                        break;
                    case ScheduleGridElementType.HourLabel:
                        HandleHourLabelClick(element as ScheduleGridHourLabelElement);
                        break;
                }
            }
        }

        /// <summary>
        /// Responds to the AllHours element getting clicked.
        /// </summary>
        private void HandleAllHoursClick() {
            // The corner toggles the whole week. If every hour is already set, it clears them all;
            // otherwise, even with a single hour missing, it sets them all.
            bool isFullWeek = !m_scheduleData.GetAllHoursInWeekSet();
            this.m_scheduleData.SetAll(isFullWeek);
        }

        /// <summary>
        /// Responds to the cell element getting clicked.
        /// </summary>
        /// <param name="cell">The clicked cell element.</param>
        private void HandleCellClick(ScheduleGridCellElement cell) {
            m_scheduleData.Flip(cell.Day, cell.Hour);
        }

        /// <summary>
        /// Responds to the day label getting clicked.
        /// </summary>
        /// <param name="dayLabel">The clicked day label element.</param>
        private void HandleDayLabelClick(ScheduleGridDayLabelElement dayLabel) {
            // Day and hour labels follow the same rule as the corner: a line already fully set is
            // cleared, and any other line becomes fully set.
            if (this.ScheduleData.GetAllHoursInDaySet(dayLabel.Day)) {
                this.m_scheduleData.SetAllHoursInDay(dayLabel.Day, false);
            } else {
                this.m_scheduleData.SetAllHoursInDay(dayLabel.Day, true);
            }
        }

        /// <summary>
        /// Responds to the hour label getting clicked.
        /// </summary>
        /// <param name="hourLabel">The clicked hour label element.</param>
        private void HandleHourLabelClick(ScheduleGridHourLabelElement hourLabel) {
            if (m_scheduleData.GetHourSetForAllDays(hourLabel.Hour)) {
                m_scheduleData.SetHourForAllDays(hourLabel.Hour, false);
            } else {
                m_scheduleData.SetHourForAllDays(hourLabel.Hour, true);
            }
        }

        /// <summary>
        /// Starts the selection process.
        /// </summary>
        /// <param name="pt">The mouse position.</param>
        private void StartSelection(PointF pt) {
            ScheduleGridElement selectionElement = m_manager.GetElementAt(pt);
            if (selectionElement != null) {
                bool selectionValue = false;
                switch (selectionElement.Type) {
                    case ScheduleGridElementType.Cell:
                        selectionValue = GetCellSelectionValue(selectionElement as ScheduleGridCellElement);
                        break;
                    case ScheduleGridElementType.HourLabel:
                        selectionValue = GetHourLabelSelectionValue(selectionElement as ScheduleGridHourLabelElement);
                        break;
                    case ScheduleGridElementType.DayLabel:
                        selectionValue = GetDayLabelSelectionValue(selectionElement as ScheduleGridDayLabelElement);
                        break;
                }

                // The selection value is fixed once, from the element under the start point, so
                // the whole drag switches cells one way. For example, starting on a cell that is
                // off turns every covered cell on. AllHours and meridiem labels leave it false,
                // and UpdateSelection has no branch for them, so dragging from those only shows
                // the unchanged schedule.
                m_selectionState.StartSelection(selectionElement.Type, m_scheduleData.Clone(), pt, selectionValue);
            }
        }

        /// <summary>
        /// Performs the test to determine if a cell is set.
        /// </summary>
        /// <param name="cell">The cell to represent.</param>
        /// <returns>
        /// True if the cell is not set, otherwise false.
        /// </returns>
        private bool GetCellSelectionValue(ScheduleGridCellElement cell) {
            return !m_scheduleData.GetData(cell.Day, cell.Hour);
        }

        /// <summary>
        /// Performs the test to determine if an hour label represents all set cells.
        /// </summary>
        /// <param name="hourLabel">The hour label.</param>
        /// <returns>
        /// False if the label represents all set cells, otherwise true.
        /// </returns>
        private bool GetHourLabelSelectionValue(ScheduleGridHourLabelElement hourLabel) {
            return !m_scheduleData.GetHourSetForAllDays(hourLabel.Hour);
        }

        /// <summary>
        /// Performs the test to determine if a day label represents all set cells.
        /// </summary>
        /// <param name="dayLabel">The day label.</param>
        /// <returns>
        /// False if the label represents all set cells, otherwise true.
        /// </returns>
        private bool GetDayLabelSelectionValue(ScheduleGridDayLabelElement dayLabel) {
            return !m_scheduleData.GetAllHoursInDaySet(dayLabel.Day);
        }

        /// <summary>
        /// Updates the selection process.
        /// </summary>
        /// <param name="pt">The mouse position.</param>
        private void UpdateSelection(PointF pt) {
            // The drag rectangle is normalized so its width and height are never negative
            // whichever way the pointer moves. Dragging from (100,80) to (40,120) gives left 40,
            // top 80, width 60, height 40.
            float left = Math.Min(m_selectionState.StartPoint.X, pt.X);
            float top = Math.Min(m_selectionState.StartPoint.Y, pt.Y);
            // A zero width or height, such as a purely horizontal drag, is passed on unchanged.
            // Whether that rectangle hits any element depends on RectangleF.IntersectsWith.
            float width = Math.Abs(m_selectionState.StartPoint.X - pt.X);
            float height = Math.Abs(m_selectionState.StartPoint.Y - pt.Y);
            RectangleF selectionBounds = new RectangleF(left, top, width, height);

            // Every drag update rebuilds the preview from the committed schedule, so cells the
            // rectangle no longer covers return to their stored value instead of keeping an
            // earlier preview value. Without this reset, shrinking the drag rectangle would leave
            // stale cells switched.
            m_selectionState.SelectionData.CopyFrom(m_scheduleData);

            switch (m_selectionState.SelectionType) {
                case ScheduleGridElementType.Cell:
                    UpdateCellSelection(selectionBounds);
                    break;
                case ScheduleGridElementType.HourLabel:
                    UpdateHourLabelSelection(selectionBounds);
                    break;
                case ScheduleGridElementType.DayLabel:
                    UpdateDayLabelSelection(selectionBounds);
                    break;
            }
        }

        /// <summary>
        /// Updates the selection to affect all intersecting cells.
        /// </summary>
        /// <param name="selectionBounds">The bounds of the selection.</param>
        private void UpdateCellSelection(RectangleF selectionBounds) {
            IEnumerable<ScheduleGridCellElement> cells = m_manager.GetCells(selectionBounds);
            foreach (ScheduleGridCellElement cell in cells) {
                m_selectionState.SelectionData.SetData(cell.Day, cell.Hour, m_selectionState.SelectionValue);
            }
        }

        /// <summary>
        /// Updates the selection to affect all intersecting hour labels.
        /// </summary>
        /// <param name="selectionBounds">The bounds of the selection.</param>
        private void UpdateHourLabelSelection(RectangleF selectionBounds) {
            IEnumerable<ScheduleGridHourLabelElement> hourLabels = m_manager.GetHourLabels(selectionBounds);
            foreach (ScheduleGridHourLabelElement hourLabel in hourLabels) {
                m_selectionState.SelectionData.SetHourForAllDays(hourLabel.Hour, m_selectionState.SelectionValue);
            }
        }

        /// <summary>
        /// Updates the selection to affect all intersecting day labels.
        /// </summary>
        /// <param name="selectionBounds">The bounds of the selection.</param>
        private void UpdateDayLabelSelection(RectangleF selectionBounds) {
            IEnumerable<ScheduleGridDayLabelElement> dayLabels = m_manager.GetDayLabels(selectionBounds);
            foreach (ScheduleGridDayLabelElement dayLabel in dayLabels) {
                m_selectionState.SelectionData.SetAllHoursInDay(dayLabel.Day, m_selectionState.SelectionValue);
            }
        }

        /// <summary>
        /// Updates the cursor given a mouse pointer location.
        /// </summary>
        /// <param name="pt">The mouse position.</param>
        private void UpdateElementCursor(PointF pt) {
            ScheduleGridElement element = m_manager.GetElementAt(pt);
            // The cursor is only reassigned when the element type under the pointer changes, which
            // avoids setting Cursor on every mouse move. Over empty space, element is null, so the
            // previous cursor is left as it was.
            if (element != null && element.Type != m_cursorType) {
                switch (element.Type) {
                    case ScheduleGridElementType.Cell:
                        Cursor = CursorCell;
                        break;
                    case ScheduleGridElementType.DayLabel:
                        Cursor = CursorSelectDay;
                        break;
                    case ScheduleGridElementType.HourLabel:
                        Cursor = CursorSelectHour;
                        break;
                    case ScheduleGridElementType.AllHours:
                        Cursor = CursorSelectAllHours;
                        break;
                    default:
                        Cursor = Cursors.Default;
                        break;
                }

                m_cursorType = element.Type;
            }
        }

        /// <summary>
        /// Invalidates the proper region of the control when a cell value changes.
        /// </summary>
        /// <param name="sender">The event notifier.</param>
        /// <param name="e">The event parameters.</param>
        private void HandleDataChanged(object sender, ScheduleGridDataChangedEventArgs e) {
            // A change confined to one cell repaints only that cell, and any change spanning
            // several days repaints the whole control. The float bounds are truncated to ints,
            // which can cut off up to a pixel at the right or bottom edge of the cell.
            if (e.MultipleDaysChanged) {
                Invalidate();
            } else {
                ScheduleGridCellElement cell = m_manager.GetCell(e.Day, e.Hour);
                // When the event names a day and hour that has no cell, nothing is repainted.
                if (cell != null) {
                    RectangleF cellBounds = cell.Bounds;
                    Rectangle invalidationRegion = new Rectangle((int)cellBounds.X, (int)cellBounds.Y, (int)cellBounds.Width, (int)cellBounds.Height);

                    Invalidate(invalidationRegion);
                }
            }
        }

        private static Cursor GetCursor(byte[] bytes) {
            using (Stream s = new MemoryStream(bytes)) {
                // The cursor is built while the stream is still open, and the stream is closed
                // once construction returns.
                return new Cursor(s);
            }
        }
    }
}
