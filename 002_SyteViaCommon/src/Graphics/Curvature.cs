using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace SyteVia.Common.Graphics
{
    /// <summary>
    /// Defines the roundedness of a rectangle.
    /// </summary>
    public class Curvature
    {
        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        public Curvature()
        {
            
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="all">The value to set all four corners to.</param>
        public Curvature(int all)
            : this(all, all, all, all, CurvatureCorners.None, CurvatureCorners.None)
        {
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="all">The value to set all four corners to.</param>
        /// <param name="flipHorizontal">The value to use when flipping the rectangle horizontally.</param>
        /// <param name="flipVertical">The value to use when flipping the rectangle vertically.</param>
        public Curvature(int all, CurvatureCorners flipHorizontal, CurvatureCorners flipVertical)
            : this(all, all, all, all, flipHorizontal, flipVertical)
        {
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="top">The value to set the top-left and top-right corners to.</param>
        /// <param name="bottom">The value to set the bottom-left and bottom-right corners to.</param>
        public Curvature(int top, int bottom)
            : this(top, top, bottom, bottom, CurvatureCorners.None, CurvatureCorners.None)
        {
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="top">The value to set the top-left and top-right corners to.</param>
        /// <param name="bottom">The value to set the bottom-left and bottom-right corners to.</param>
        /// <param name="flipHorizontal">The value to use when flipping the rectangle horizontally.</param>
        /// <param name="flipVertical">The value to use when flipping the rectangle vertically.</param>
        public Curvature(int top, int bottom, CurvatureCorners flipHorizontal, CurvatureCorners flipVertical)
            : this(top, top, bottom, bottom, flipHorizontal, flipVertical)
        {
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="topLeft">The value to set the top-left corner to.</param>
        /// <param name="topRight">The value to set the top-right corner to.</param>
        /// <param name="bottomLeft">The value to set the bottom-left corner to.</param>
        /// <param name="bottomRight">The value to set the bottom-right corner to.</param>
        public Curvature(int topLeft, int topRight, int bottomLeft, int bottomRight)
            : this(topLeft, topRight, bottomLeft, bottomRight, CurvatureCorners.None, CurvatureCorners.None)
        {
        }

        /// <summary>
        /// Creates a new Curvature object.
        /// </summary>
        /// <param name="topLeft">The value to set the top-left corner to.</param>
        /// <param name="topRight">The value to set the top-right corner to.</param>
        /// <param name="bottomLeft">The value to set the bottom-left corner to.</param>
        /// <param name="bottomRight">The value to set the bottom-right corner to.</param>
        /// <param name="flipHorizontal">The value to use when flipping the rectangle horizontally.</param>
        /// <param name="flipVertical">The value to use when flipping the rectangle vertically.</param>
        public Curvature(int topLeft, int topRight, int bottomLeft, int bottomRight, CurvatureCorners flipHorizontal, CurvatureCorners flipVertical)
        {
            // Construction assigns the fields directly, so CurvatureChanged is not raised.
            mTopLeft = topLeft;
            mTopRight = topRight;
            mBottomLeft = bottomLeft;
            mBottomRight = bottomRight;
            mFlipHorizontal = flipHorizontal;
            mFlipVertical = flipVertical;
        }

        /// <summary>
        /// Gets or sets the value of the top-left corner.
        /// </summary>
        public int TopLeft
        {
            get { return mTopLeft; }
            set
            {
                mTopLeft = value;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of the top-right corner.
        /// </summary>
        public int TopRight
        {
            get { return mTopRight; }
            set
            {
                mTopRight = value;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets the value of the top-left and top-right corenrs if they have the same
        /// value.  Otherwise, returns null.
        /// </summary>
        public int? Top
        {
            // Returns null when the two top corners differ. A null result therefore means the
            // corners are mixed, not that they are zero.
            get { return ((mTopLeft == mTopRight) ? (int?)mTopLeft : null); }
            set
            {
                // Assigning null sets both top corners to zero. A non-null value sets both to that
                // value and raises CurvatureChanged once, not once per corner.
                int v = value ?? default(int);
                mTopLeft = v;
                mTopRight = v;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of the bottom-left corner.
        /// </summary>
        public int BottomLeft
        {
            get { return mBottomLeft; }
            set
            {
                mBottomLeft = value;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of the bottom-right corner.
        /// </summary>
        public int BottomRight
        {
            get { return mBottomRight; }
            set
            {
                mBottomRight = value;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets the value of the bottom-left and bottom-right corenrs if they have the same
        /// value.  Otherwise, returns null.
        /// </summary>
        public int? Bottom
        {
            get { return ((mBottomLeft == mBottomRight) ? (int?)mBottomLeft : null); }
            set
            {
                // Assigning null sets both bottom corners to zero, and the event is raised once.
                int v = value ?? default(int);
                mBottomLeft = v;
                mBottomRight = v;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets the value of all the corners if they have the same
        /// value.  Otherwise, returns null.
        /// </summary>
        public int? All
        {
            // Returns a value only when all four corners are equal; otherwise it returns null.
            get
            {
                if (mTopLeft == mTopRight)
                {
                    if (mTopLeft == mBottomRight)
                    {
                        if (mTopLeft == mBottomLeft)
                        {
                            return mTopLeft;
                        }
                    }
                }

                return null;
            }
            set
            {
                // Assigning null sets all four corners to zero. All corners are written before
                // CurvatureChanged is raised, so handlers see a consistent state.
                int v = value ?? default(int);
                mTopLeft = v;
                mBottomLeft = v;
                mTopRight = v;
                mBottomRight = v;

                OnCurvatureChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CurvatureOption to use when flipping
        /// the rectangle horizontally.
        /// </summary>
        public CurvatureCorners FlipHorizontal
        {
            // Changing a flip value does not raise CurvatureChanged. Only changes to corner values
            // notify subscribers.
            get { return mFlipHorizontal; }
            set { mFlipHorizontal = value; }
        }

        /// <summary>
        /// Gets or sets the CurvatureOption to use when flipping the 
        /// rectangle vertically.
        /// </summary>
        public CurvatureCorners FlipVertical
        {
            get { return mFlipVertical; }
            set { mFlipVertical = value; }
        }

        /// <summary>
        /// Raises the CurvatureChanged event.
        /// </summary>
        private void OnCurvatureChanged()
        {
            // Handlers receive this instance as the sender, with EventArgs.Empty as the arguments.
            if (CurvatureChanged != null)
                CurvatureChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Gets whether all the values in the Curvature object have the value zero.
        /// This indicates that none of the rectangle is curved, and it is, in fact,
        /// a true rectangle.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Flip settings are ignored here. Any set of flips with all four corners at zero
                // still counts as empty and draws as a plain rectangle.
                return (mTopLeft == 0)
                    && (mTopRight == 0)
                    && (mBottomLeft == 0)
                    && (mBottomRight == 0);
            }
        }

        /// <summary>
        /// Creates and returns a copy of this Curvature object.
        /// </summary>
        /// <returns>A copy of taht Curvature object.</returns>
        public Curvature Clone()
        {
            // The copy takes corner and flip values only. Handlers subscribed to CurvatureChanged
            // are not carried over.
            return new Curvature(TopLeft, TopRight
                , BottomLeft, BottomRight
                , FlipHorizontal, FlipVertical);
        }

        /// <summary>
        /// Returns the rectangle with the given boundaries according to the
        /// curvature.
        /// </summary>
        /// <param name="r">The boundaries of the rectangle.</param>
        /// <returns>The path of the rounded rectangle.</returns>
        public GraphicsPath GetRoundedPath(Rectangle r)
        {
            // Uses this instance's current corner and flip values.
            return GetRoundedPath(r, this);
        }

        /// <summary>
        /// Returns the rectangle with the given boundaries according to the
        /// curvature.
        /// </summary>
        /// <param name="r">The boundaries of the rectangle.</param>
        /// <param name="depth">The depth to use for the curvature of each corner.</param>
        /// <returns>The path of the rounded rectangle.</returns>
        public static GraphicsPath GetRoundedPath(Rectangle r, int depth)
        {
            // Every corner gets the same depth and no corner is flipped. For example, a depth of
            // 10 gives four arcs with a radius of 5 each.
            return GetRoundedPath(r, new Curvature(depth));
        }

        /// <summary>
        /// Returns the rectangle with the given boundaries according to the
        /// given curvature object.
        /// </summary>
        /// <param name="r">The boundaries of the rectangle.</param>
        /// <param name="c">The curvature object to use.</param>
        /// <returns>The path of the rounded rectangle.</returns>
        public static GraphicsPath GetRoundedPath(Rectangle r, Curvature c)
        {
            // The caller owns the returned GraphicsPath, which is IDisposable and should be
            // disposed after drawing. When every corner is zero, the flip settings have no effect
            // and a plain rectangle is returned.
            GraphicsPath gpRoundedRectangle = new GraphicsPath();

            if (c.IsEmpty)
                gpRoundedRectangle.AddRectangle(r);
            else
            {
                ArcData curveTopLeft = null;
                ArcData curveTopRight = null;
                ArcData curveBottomLeft = null;
                ArcData curveBottomRight = null;
                Point topLeftPoint = Point.Empty;
                Point topLeftEnd = Point.Empty;
                Point topRightStart = Point.Empty;
                Point topRightEnd = Point.Empty;
                Point bottomLeftStart = Point.Empty;
                Point bottomLeftEnd = Point.Empty;
                Point bottomRightStart = Point.Empty;
                Point bottomRightEnd = Point.Empty;
                Point lastPoint = Point.Empty;
                bool flipH;
                bool flipV;

                /* ===== TOP LEFT CORNER ================= */
                flipH = (c.FlipHorizontal & CurvatureCorners.TopLeft) == CurvatureCorners.TopLeft;
                // Flips are chosen per corner by testing that corner's bit in each flags value. A
                // corner can be flipped horizontally, vertically, both ways or not at all, and
                // each case selects its own arc box and angles.
                flipV = (c.FlipVertical & CurvatureCorners.TopLeft) == CurvatureCorners.TopLeft;
                // A zero corner adds no arc. Its start and end points both sit on the rectangle
                // corner, so the neighbouring edges meet there squarely.
                if (c.TopLeft == 0)
                {
                    topLeftPoint = new Point(r.Left, r.Top);
                    topLeftEnd = new Point(r.Left, r.Top);
                }
                else if (c.TopLeft < 0)
                {
                    // A negative value puts the arc box astride the corner instead of inside it,
                    // because value / 2 is negative and shifts the box up and left. For TopLeft =
                    // -10 at (0,0), the box is (-5,-5,10,10), the edge from the left side meets
                    // the corner at (0,5) and the top edge leaves it at (5,0).
                    if (!flipH && !flipV)
                    {
                        curveTopLeft = new ArcData(r.Left + c.TopLeft / 2, r.Top + c.TopLeft / 2, System.Math.Abs(c.TopLeft), System.Math.Abs(c.TopLeft),
                           90, -90);
                        topLeftPoint = new Point(r.Left, r.Top - c.TopLeft / 2);
                        topLeftEnd = new Point(r.Left - c.TopLeft / 2, r.Top);
                    }
                    else if (flipH && flipV)
                    {
                        curveTopLeft = new ArcData(r.Left, r.Top, System.Math.Abs(c.TopLeft), System.Math.Abs(c.TopLeft),
                           180, 90);
                        topLeftPoint = new Point(r.Left, r.Top - c.TopLeft / 2);
                        topLeftEnd = new Point(r.Left - c.TopLeft / 2, r.Top);
                    }
                    else if (flipH)
                    {
                        curveTopLeft = new ArcData(r.Left + c.TopLeft / 2, r.Top + c.TopLeft / 2, System.Math.Abs(c.TopLeft), System.Math.Abs(c.TopLeft),
                           90, 90);
                        topLeftPoint = new Point(r.Left, r.Top - c.TopLeft / 2);
                        // The Math.Max calls keep a computed edge coordinate from becoming
                        // negative. The clamp compares against zero, not against the rectangle's
                        // own edge.
                        topLeftEnd = new Point(System.Math.Max(r.Left + c.TopLeft / 2, 0), r.Top);
                    }
                    else
                    {
                        curveTopLeft = new ArcData(r.Left + c.TopLeft / 2, r.Top + c.TopLeft / 2, System.Math.Abs(c.TopLeft), System.Math.Abs(c.TopLeft),
                           270, 90);
                        topLeftPoint = new Point(r.Left, System.Math.Max(r.Top + c.TopLeft / 2, 0));
                        topLeftEnd = new Point(r.Left - c.TopLeft / 2, r.Top);
                    }
                }
                else if (!flipH && !flipV)
                {
                    // A positive value gives an arc box of value by value inside the corner, so
                    // the visible radius is value / 2. For TopLeft = 20 at (0,0), the box is
                    // (0,0,20,20), and the arc runs from the left side at 180 degrees to the top
                    // at 270.
                    curveTopLeft = new ArcData(r.Left, r.Top, c.TopLeft, c.TopLeft, 180, 90);
                    // Integer division truncates toward zero, so an odd value loses half a pixel.
                    // For example, 7 / 2 is 3 and -7 / 2 is -3.
                    topLeftPoint = new Point(r.Left, r.Top + c.TopLeft / 2);
                    topLeftEnd = new Point(r.Left + c.TopLeft / 2, r.Top);
                }
                else if (flipH && flipV)
                {
                    curveTopLeft = new ArcData(r.Left - c.TopLeft / 2, r.Top - c.TopLeft / 2, c.TopLeft, c.TopLeft, 90, -90);
                    topLeftPoint = new Point(r.Left, r.Top + c.TopLeft / 2);
                    topLeftEnd = new Point(r.Left + c.TopLeft / 2, r.Top);
                }
                else if (flipH)
                {
                    curveTopLeft = new ArcData(r.Left - c.TopLeft, r.Top, c.TopLeft, c.TopLeft, 0, -90);
                    topLeftPoint = new Point(r.Left, r.Top + c.TopLeft / 2);
                    topLeftEnd = new Point(System.Math.Max(r.Left - c.TopLeft / 2, 0), r.Top);
                }
                else
                {
                    curveTopLeft = new ArcData(r.Left, r.Top - c.TopLeft, c.TopLeft, c.TopLeft, 180, -90);
                    topLeftPoint = new Point(r.Left, System.Math.Max(r.Top - c.TopLeft / 2, 0));
                    topLeftEnd = new Point(r.Left + c.TopLeft / 2, r.Top);
                }

                /* ===== TOP RIGHT CORNER ================== */
                flipH = (c.FlipHorizontal & CurvatureCorners.TopRight) == CurvatureCorners.TopRight;
                flipV = (c.FlipVertical & CurvatureCorners.TopRight) == CurvatureCorners.TopRight;
                if (c.TopRight == 0)
                {
                    topRightStart = new Point(r.Right, r.Top);
                    topRightEnd = new Point(r.Right, r.Top);
                }
                else if (c.TopRight < 0)
                {
                    if (!flipH && !flipV)
                    {
                        // Negative top-right value: the arc box is centred on the corner. For
                        // TopRight = -10 at right edge 100, the box starts at x = 95 and the top
                        // edge ends at x = 95.
                        curveTopRight = new ArcData(r.Right + c.TopRight / 2, r.Top + c.TopRight / 2, System.Math.Abs(c.TopRight), System.Math.Abs(c.TopRight),
                           180, -90);
                        topRightStart = new Point(System.Math.Max(r.Right + c.TopRight / 2, 0), r.Top);
                        topRightEnd = new Point(r.Right, r.Top - c.TopRight / 2);
                    }
                    else if (flipH && flipV)
                    {
                        curveTopRight = new ArcData(r.Right + c.TopRight, r.Top, System.Math.Abs(c.TopRight), System.Math.Abs(c.TopRight),
                           270, 90);
                        topRightStart = new Point(System.Math.Max(r.Right + c.TopRight / 2, 0), r.Top);
                        topRightEnd = new Point(r.Right, r.Top - c.TopRight / 2);
                    }
                    else if (flipH)
                    {
                        curveTopRight = new ArcData(r.Right + c.TopRight / 2, r.Top + c.TopRight / 2, System.Math.Abs(c.TopRight), System.Math.Abs(c.TopRight),
                           0, 90);
                        topRightStart = new Point(r.Right - c.TopRight / 2, r.Top);
                        topRightEnd = new Point(r.Right, r.Top - c.TopRight / 2);
                    }
                    else
                    {
                        curveTopRight = new ArcData(r.Right + c.TopRight / 2, r.Top + c.TopRight / 2, System.Math.Abs(c.TopRight), System.Math.Abs(c.TopRight),
                           180, 90);
                        topRightStart = new Point(System.Math.Max(r.Right + c.TopRight / 2, 0), r.Top);
                        topRightEnd = new Point(r.Right, System.Math.Max(r.Top + c.TopRight / 2, 0));
                    }
                }
                else if (!flipH && !flipV)
                {
                    // Positive top-right value: the box lies inside the corner, and the arc sweeps
                    // from the top (270 degrees) to the right side. For TopRight = 20 and Right =
                    // 100, the box starts at x = 80.
                    curveTopRight = new ArcData(r.Right - c.TopRight, r.Top, c.TopRight, c.TopRight, 270, 90);
                    topRightStart = new Point(System.Math.Max(r.Right - c.TopRight / 2, 0), r.Top);
                    topRightEnd = new Point(r.Right, r.Top + c.TopRight / 2);
                }
                else if (flipH && flipV)
                {
                    curveTopRight = new ArcData(r.Right - c.TopRight / 2, r.Top - c.TopRight / 2, c.TopRight, c.TopRight, 180,
                         -90);
                    topRightStart = new Point(System.Math.Max(r.Right - c.TopRight / 2, 0), r.Top);
                    topRightEnd = new Point(r.Right, r.Top + c.TopRight / 2);
                }
                else if (flipH)
                {
                    curveTopRight = new ArcData(r.Right, r.Top, c.TopRight, c.TopRight, -90, -90);
                    topRightStart = new Point(r.Right + c.TopRight / 2, r.Top);
                    topRightEnd = new Point(r.Right, r.Top + c.TopRight / 2);
                }
                else
                {
                    curveTopRight = new ArcData(r.Right - c.TopRight, r.Top - c.TopRight, c.TopRight, c.TopRight, 90,
                         -90);
                    topRightStart = new Point(System.Math.Max(r.Right - c.TopRight / 2, 0), r.Top);
                    topRightEnd = new Point(r.Right, System.Math.Max(r.Top - c.TopRight / 2, 0));
                }

                /* ===== BOTTOM RIGHT CORNER ================== */
                flipH = (c.FlipHorizontal & CurvatureCorners.BottomRight) == CurvatureCorners.BottomRight;
                flipV = (c.FlipVertical & CurvatureCorners.BottomRight) == CurvatureCorners.BottomRight;
                if (c.BottomRight == 0)
                {
                    bottomRightStart = new Point(r.Right, r.Bottom);
                    bottomRightEnd = new Point(r.Right, r.Bottom);
                }
                else if (c.BottomRight < 0)
                {
                    if (!flipH && !flipV)
                    {
                        // Negative bottom-right value: as with the other corners, the box of size
                        // |value| is centred on the corner.
                        curveBottomRight = new ArcData(r.Right + c.BottomRight / 2, r.Bottom + c.BottomRight / 2, System.Math.Abs(c.BottomRight), System.Math.Abs(c.BottomRight),
                           270, -90);
                        bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom + c.BottomRight / 2, 0));
                        bottomRightEnd = new Point(System.Math.Max(r.Right + c.BottomRight / 2, 0), r.Bottom);
                    }
                    else if (flipH && flipV)
                    {
                        curveBottomRight = new ArcData(r.Right + c.BottomRight, r.Bottom + c.BottomRight, System.Math.Abs(c.BottomRight), System.Math.Abs(c.BottomRight),
                           360, 90);
                        bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom + c.BottomRight / 2, 0));
                        bottomRightEnd = new Point(System.Math.Max(r.Right + c.BottomRight / 2, 0), r.Bottom);
                    }
                    else if (flipH)
                    {
                        curveBottomRight = new ArcData(r.Right + c.BottomRight / 2, r.Bottom + c.BottomRight / 2, System.Math.Abs(c.BottomRight), System.Math.Abs(c.BottomRight),
                           -90, 90);
                        bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom + c.BottomRight / 2, 0));
                        bottomRightEnd = new Point(r.Right - c.BottomRight / 2, r.Bottom);
                    }
                    else
                    {
                        curveBottomRight = new ArcData(r.Right + c.BottomRight / 2, r.Bottom + c.BottomRight / 2, System.Math.Abs(c.BottomRight), System.Math.Abs(c.BottomRight),
                           90, 90);
                        bottomRightStart = new Point(r.Right, r.Bottom - c.BottomRight / 2);
                        bottomRightEnd = new Point(System.Math.Max(r.Right + c.BottomRight / 2, 0), r.Bottom);
                    }
                }
                else if (!flipH && !flipV)
                {
                    // Positive bottom-right value: the box lies inside the corner, and the arc
                    // sweeps from the right side (0 degrees) to the bottom.
                    curveBottomRight = new ArcData(r.Right - c.BottomRight, r.Bottom - c.BottomRight, c.BottomRight, c.BottomRight, 0, 90);
                    bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom - c.BottomRight / 2, 0));
                    bottomRightEnd = new Point(System.Math.Max(r.Right - c.BottomRight / 2, 0), r.Bottom);
                }
                else if (flipH && flipV)
                {
                    curveBottomRight = new ArcData(r.Right - c.BottomRight / 2, r.Bottom - c.BottomRight / 2, c.BottomRight, c.BottomRight, 270,
                         -90);
                    bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom - c.BottomRight / 2, 0));
                    bottomRightEnd = new Point(System.Math.Max(r.Right - c.BottomRight / 2, 0), r.Bottom);
                }
                else if (flipH)
                {
                    curveBottomRight = new ArcData(r.Right, r.Bottom - c.BottomRight, c.BottomRight, c.BottomRight, 180, -90);
                    bottomRightStart = new Point(r.Right, System.Math.Max(r.Bottom - c.BottomRight / 2, 0));
                    bottomRightEnd = new Point(r.Right + c.BottomRight / 2, r.Bottom);
                }
                else
                {
                    curveBottomRight = new ArcData(r.Right - c.BottomRight, r.Bottom, c.BottomRight, c.BottomRight, 0, -90);
                    bottomRightStart = new Point(r.Right, r.Bottom + c.BottomRight / 2);
                    bottomRightEnd = new Point(System.Math.Max(r.Right - c.BottomRight / 2, 0), r.Bottom);
                }

                /* ===== BOTTOM LEFT CORNER ================== */
                flipH = (c.FlipHorizontal & CurvatureCorners.BottomLeft) == CurvatureCorners.BottomLeft;
                flipV = (c.FlipVertical & CurvatureCorners.BottomLeft) == CurvatureCorners.BottomLeft;
                if (c.BottomLeft == 0)
                {
                    bottomLeftStart = new Point(r.Left, r.Bottom);
                    bottomLeftEnd = new Point(r.Left, r.Bottom);
                }
                else if (c.BottomLeft < 0)
                {
                    if (!flipH && !flipV)
                    {
                        // Negative bottom-left value: the box of size |value| is centred on the
                        // corner, and the sweep runs counterclockwise.
                        curveBottomLeft = new ArcData(r.Left + c.BottomLeft / 2, r.Bottom + c.BottomLeft / 2, System.Math.Abs(c.BottomLeft), System.Math.Abs(c.BottomLeft),
                           0, -90);
                        bottomLeftStart = new Point(r.Left - c.BottomLeft / 2, r.Bottom);
                        bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom + c.BottomLeft / 2, 0));
                    }
                    else if (flipH && flipV)
                    {
                        curveBottomLeft = new ArcData(r.Left, r.Bottom + c.BottomLeft, System.Math.Abs(c.BottomLeft), System.Math.Abs(c.BottomLeft),
                           90, 90);
                        bottomLeftStart = new Point(r.Left - c.BottomLeft / 2, r.Bottom);
                        bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom + c.BottomLeft / 2, 0));
                    }
                    else if (flipH)
                    {
                        curveBottomLeft = new ArcData(r.Left + c.BottomLeft / 2, r.Bottom + c.BottomLeft / 2, System.Math.Abs(c.BottomLeft), System.Math.Abs(c.BottomLeft),
                           180, 90);
                        bottomLeftStart = new Point(System.Math.Max(r.Left + c.BottomLeft / 2, 0), r.Bottom);
                        bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom + c.BottomLeft / 2, 0));
                    }
                    else
                    {
                        curveBottomLeft = new ArcData(r.Left + c.BottomLeft / 2, r.Bottom + c.BottomLeft / 2, System.Math.Abs(c.BottomLeft), System.Math.Abs(c.BottomLeft),
                           0, 90);
                        bottomLeftStart = new Point(r.Left - c.BottomLeft / 2, r.Bottom);
                        bottomLeftEnd = new Point(r.Left, r.Bottom - c.BottomLeft / 2);
                    }
                }
                else if (!flipH && !flipV)
                {
                    // Positive bottom-left value: the box lies inside the corner, and the arc
                    // sweeps from the bottom (90 degrees) to the left side, which completes the
                    // clockwise outline.
                    curveBottomLeft = new ArcData(r.Left, r.Bottom - c.BottomLeft, c.BottomLeft, c.BottomLeft,
                       90, 90);
                    bottomLeftStart = new Point(r.Left + c.BottomLeft / 2, r.Bottom);
                    bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom - c.BottomLeft / 2, 0));
                }
                else if (flipH && flipV)
                {
                    curveBottomLeft = new ArcData(r.Left - c.BottomLeft / 2, r.Bottom - c.BottomLeft / 2, c.BottomLeft, c.BottomLeft,
                       0, -90);
                    bottomLeftStart = new Point(r.Left + c.BottomLeft / 2, r.Bottom);
                    bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom - c.BottomLeft / 2, 0));
                }
                else if (flipH)
                {
                    curveBottomLeft = new ArcData(r.Left - c.BottomLeft, r.Bottom - c.BottomLeft, c.BottomLeft, c.BottomLeft,
                       90, -90);
                    bottomLeftStart = new Point(System.Math.Max(r.Left - c.BottomLeft / 2, 0), r.Bottom);
                    bottomLeftEnd = new Point(r.Left, System.Math.Max(r.Bottom - c.BottomLeft / 2, 0));
                }
                else
                {
                    curveBottomLeft = new ArcData(r.Left, r.Bottom, c.BottomLeft, c.BottomLeft,
                       -90, -90);
                    bottomLeftStart = new Point(r.Left + c.BottomLeft / 2, r.Bottom);
                    bottomLeftEnd = new Point(r.Left, r.Bottom + c.BottomLeft / 2);
                }

                /* ===== DRAW THE CORNERS ================= */
                if (curveTopLeft != null)
                {
                    curveTopLeft.Add(gpRoundedRectangle);
                    // The edge starts from where the arc actually ended, not from the precomputed
                    // end point. This keeps the edge joined to the arc even when truncation makes
                    // the two differ. GetLastPoint returns a PointF, which is rounded to whole
                    // pixels here.
                    lastPoint = Point.Round(gpRoundedRectangle.GetLastPoint());
                }
                else
                    lastPoint = topLeftEnd;

                gpRoundedRectangle.AddLine(lastPoint, topRightStart);
                if (curveTopRight != null)
                {
                    curveTopRight.Add(gpRoundedRectangle);
                    lastPoint = Point.Round(gpRoundedRectangle.GetLastPoint());
                }
                else
                    lastPoint = topRightEnd;

                gpRoundedRectangle.AddLine(lastPoint, bottomRightStart);
                if (curveBottomRight != null)
                {
                    curveBottomRight.Add(gpRoundedRectangle);
                    lastPoint = Point.Round(gpRoundedRectangle.GetLastPoint());
                }
                else
                    lastPoint = bottomRightEnd;

                gpRoundedRectangle.AddLine(lastPoint, bottomLeftStart);
                if (curveBottomLeft != null)
                {
                    curveBottomLeft.Add(gpRoundedRectangle);
                    lastPoint = Point.Round(gpRoundedRectangle.GetLastPoint());
                }
                else
                    lastPoint = bottomLeftEnd;

                // The left edge runs from the bottom-left corner back to the start of the top-left
                // corner. CloseAllFigures then joins the last point to the first point of the
                // figure.
                gpRoundedRectangle.AddLine(lastPoint, topLeftPoint);
                gpRoundedRectangle.CloseAllFigures();
            }

            return gpRoundedRectangle;
        }

        /// <summary>
        /// Holds the arguments for one GraphicsPath.AddArc call so that an arc can be computed
        /// first and added to the path later, in drawing order. Angles are in degrees, measured
        /// clockwise from the positive x axis because GDI+ y grows downward. A negative sweep runs
        /// counterclockwise.
        /// </summary>
        internal class ArcData
        {
            internal ArcData()
            {
            }

            /// <summary>
            /// Integer coordinates are widened to float so that all overloads end in one
            /// constructor.
            /// </summary>
            internal ArcData(int x, int y, int width, int height, float startAngle, float sweepAngle)
                : this((float)x, (float)y, (float)width, (float)height, startAngle, sweepAngle) { }

            internal ArcData(Rectangle r, float startAngle, float sweepAngle)
                : this((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height, startAngle,
                sweepAngle)
            { }

            internal ArcData(RectangleF r, float startAngle, float sweepAngle)
                : this(r.X, r.Y, r.Width, r.Height, startAngle, sweepAngle)
            { }

            internal ArcData(float x, float y, float width, float height, float startAngle, float sweepAngle)
            {
                X = x;
                Y = y;
                Width = width;
                Height = height;
                StartAngle = startAngle;
                SweepAngle = sweepAngle;
            }

            private float x;
            public float X
            {
                get { return this.x; }
                set { this.x = value; }
            }

            private float y;
            public float Y
            {
                get { return this.y; }
                set { this.y = value; }
            }

            private float width;
            public float Width
            {
                get { return this.width; }
                set { this.width = value; }
            }

            private float height;
            public float Height
            {
                get { return this.height; }
                set { this.height = value; }
            }

            private float startAngle;
            public float StartAngle
            {
                get { return this.startAngle; }
                set { this.startAngle = value; }
            }

            private float sweepAngle;
            public float SweepAngle
            {
                get { return this.sweepAngle; }
                set { this.sweepAngle = value; }
            }

            /// <summary>
            /// Appends the arc to the path. GDI+ connects it with a line to the path's current last
            /// point, if there is one.
            /// </summary>
            public void Add(GraphicsPath gp)
            {
                gp.AddArc(X, Y, Width, Height, StartAngle, SweepAngle);
            }
        }

        /// <summary>
        /// Occurs when the curvature values are changed.
        /// </summary>
        public event EventHandler CurvatureChanged;

        /// <summary>
        /// Backing field for Empty, which is assigned once in the static constructor.
        /// </summary>
        static Curvature CurvatureEmpty;
        private int mTopLeft;
        private int mTopRight;
        private int mBottomLeft;
        private int mBottomRight;
        private CurvatureCorners mFlipHorizontal;
        private CurvatureCorners mFlipVertical;

        /// <summary>
        /// An empty set of curvatures is one in which the curvature is 0, indicating
        /// a perfect rectangle.
        /// </summary>
        public static Curvature Empty
        {
            get
            {
                // Always returns the same shared instance, so a change made through it is seen by
                // every caller that uses Empty.
                return CurvatureEmpty;
            }
        }

        /// <summary>
        /// Different options for curvatures.
        /// </summary>
        [Flags]
        public enum CurvatureCorners
        {
            /// <summary>
            /// No corners have a curve.
            /// </summary>
            None = 0,

            /// <summary>
            /// The top-left corner is a curve.
            /// </summary>
            TopLeft = 1,

            /// <summary>
            /// The top-right corner is a curve.
            /// </summary>
            TopRight = 2,

            /// <summary>
            /// The bottom-right corner is a curve.
            /// </summary>
            BottomRight = 4,

            /// <summary>
            /// The bottom-left corner is a curve.
            /// </summary>
            BottomLeft = 8,

            /// <summary>
            /// All corners are curved.
            /// </summary>
            All = 15
        }

        static Curvature()
        {
            // The parameterless constructor leaves every corner at zero and both flips at None, so
            // IsEmpty is true for this instance.
            CurvatureEmpty = new Curvature();
        }
    }
}
